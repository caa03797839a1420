/*
 * Registers as Global.pFX and gives one-shot particle bursts. Each method moves one shared
 * particle system to the given position plus heightOffSet and emits a fixed or price-based number
 * of particles, so each repeated burst moves that same system.
 */
using UnityEngine;

public class ParticleFX : MonoBehaviour
{
    public ParticleSystem demoSmoke;
    public Vector3 heightOffSet;

    public ParticleSystem gridSmokeBlue;
    public ParticleSystem gridSmokeRed;
    public ParticleSystem gridPlaceSmoke;
    public ParticleSystem coinFX;

    void Awake()
    {
        Global.pFX = this;
    }

    public void DemoSmoke(Vector3 _pos) {
        demoSmoke.transform.position = _pos + heightOffSet;
        demoSmoke.Emit(3);
    }



    public void Coin(Vector3 _pos, int _price)
    {
        coinFX.transform.position = _pos + heightOffSet;
        // price / 100 clamped to 1–35: 250 gives 2, 50 gives 0 and then 1, 9000 gives 90 and then
        // 35.
        int final = _price / 100;
        final = Mathf.Clamp(final, 1, 35);
        coinFX.Emit(final);
    }

    public void GridSmoke(Vector3 _pos, bool _isBlue)
    {
        if (_isBlue)
        {
            gridSmokeBlue.transform.position = _pos + heightOffSet;
            gridSmokeBlue.Emit(17);
        }
        if (!_isBlue)
        {
            gridSmokeRed.transform.position = _pos + heightOffSet;
            gridSmokeRed.Emit(17);
        }
    }

    public void ItemPlace(Vector3 _pos)
    {
        gridPlaceSmoke.transform.position = _pos + heightOffSet;
        gridPlaceSmoke.Emit(22);
    }

}
