// Stand-in for Apex Path's unit types: IUnitProperties, IUnitFacade (a view of a GameObject) and UnitComponent (holds values).
using Apex.PathFinding;
using UnityEngine;

namespace Apex.Units
{
    public interface IUnitProperties
    {
        Vector3 position { get; }
    }

    public interface IUnitFacade : IUnitProperties
    {
        IPathFinderOptions pathFinderOptions { get; }
    }

    public class UnitFacade : IUnitFacade
    {
        public UnitFacade(GameObject gameObject) { this.gameObject = gameObject; }

        public GameObject gameObject { get; }
        public Vector3 position => gameObject.transform.position;
        public IPathFinderOptions pathFinderOptions => gameObject.GetComponent<PathOptionsComponent>();
    }

    public class UnitComponent : MonoBehaviour
    {
        public float groundOffset;
    }
}
