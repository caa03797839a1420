/*
 * Asset holding the lines guests and staff say, sorted into lists by topic. There is a general
 * list each for guests and staff, one list per activity, and misc and too-expensive lists. The
 * range has both a list and a single badRangeResponse. Each Response pairs its text with a mood
 * and a date flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIResponseData : ScriptableObject
{
    [Header("[General] ======================================================")]
    public List<Response> generalGuestResponse = new List<Response>();
    public List<Response> generalStaffResponse = new List<Response>();

    [Header("[Activities] ======================================================")]
    public List<Response> meadResponse = new List<Response>();
    public List<Response> foodResponse = new List<Response>();
    public List<Response> gymResponse = new List<Response>();
    public List<Response> studyResponse = new List<Response>();
    public List<Response> rangeResponse = new List<Response>();
    public Response badRangeResponse = new Response();
    public List<Response> spaResponse = new List<Response>();

    [Header("[Others] ======================================================")]
    public List<Response> miscResponse = new List<Response>();
    public List<Response> expensiveResponse = new List<Response>();
}
