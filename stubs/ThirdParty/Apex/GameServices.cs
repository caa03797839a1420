// Stand-in for Apex Path's GameServices (message bus, path service) and the unit facade extensions.
using System.Runtime.CompilerServices;
using Apex.PathFinding;
using Apex.Units;
using UnityEngine;

namespace Apex.Services
{
    public static class GameServices
    {
        public static IMessageBus messageBus { get; set; } = new BasicMessageBus();
        public static IPathService pathService { get; set; } = new PathService();

        /// <summary>
        /// These host hooks are not part of Apex. Here queued path requests are answered once at
        /// each frame's end. A host reset swaps in a new message bus and path service and clears
        /// the grid manager.
        /// </summary>
        [ModuleInitializer]
        internal static void Register()
        {
            Host.endFrameHook += () =>
            {
                (pathService as PathService)?.AnswerQueued();
            };
            Host.resetHook += () =>
            {
                messageBus = new BasicMessageBus();
                pathService = new PathService();
                WorldGeometry.GridManager.instance.Clear();
            };
        }
    }

    public static class UnitFacadeExtensions
    {
        static readonly ConditionalWeakTable<GameObject, UnitFacade> facades = new ConditionalWeakTable<GameObject, UnitFacade>();

        public static IUnitFacade GetUnitFacade(this Component component, bool createIfMissing = true) => component.gameObject.GetUnitFacade(createIfMissing);

        public static IUnitFacade GetUnitFacade(this GameObject gameObject, bool createIfMissing = true)
        {
            if (facades.TryGetValue(gameObject, out var facade)) return facade;
            if (!createIfMissing) return null;
            facade = new UnitFacade(gameObject);
            facades.Add(gameObject, facade);
            return facade;
        }
    }
}

namespace Apex
{
    public static class ComponentExtensions
    {
        public static T As<T>(this Component component, bool searchParent = false, bool searchChildren = false) where T : class
        {
            T found = component.GetComponent<T>();
            if (found == null && searchParent && component.transform.parent != null) found = component.transform.parent.GetComponentInParent<T>();
            if (found == null && searchChildren) found = component.GetComponentInChildren<T>();
            return found;
        }
    }
}
