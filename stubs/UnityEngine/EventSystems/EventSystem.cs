// Stand-in for Unity's EventSystem and UIBehaviour: the current system, selection, UI raycasts at the mouse.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => Host.resetHook += () => { systems.Clear(); BaseRaycaster.all.Clear(); };

        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set { systems.Remove(value); if (value != null) systems.Insert(0, value); }
        }

        public GameObject firstSelectedGameObject;
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject => selected;
        public BaseInputModule currentInputModule => GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() => systems.Remove(this);

        void Start()
        {
            if (firstSelectedGameObject != null && selected == null) SetSelectedGameObject(firstSelectedGameObject);
        }

        /// <summary>
        /// Each frame this stub only lets the first active input module on the object process
        /// input; Unity also ticks every module and switches to one whose ShouldActivateModule
        /// holds.
        /// </summary>
        void Update()
        {
            if (current != this) return;
            currentInputModule?.Process();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            alreadySelecting = true;
            if (selected != this.selected)
            {
                ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
                this.selected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            alreadySelecting = false;
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        /// <summary>
        /// This stub casts a fresh ray at Input.mousePosition whatever the pointerId; Unity asks
        /// the current input module whether that pointer's last hover target is a UI object.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { pointerId = pointerId, position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in BaseRaycaster.all.ToArray())
                if (r.IsActive()) r.Raycast(eventData, raycastResults);
            // Hits are ordered only by sortingOrder, depth and distance; Unity's comparer first
            // weighs camera depth, sort priorities and sorting layer too.
            var sorted = raycastResults.OrderByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ThenBy(r => r.distance).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> all = new List<BaseRaycaster>();
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        protected override void OnEnable() { if (!all.Contains(this)) all.Add(this); }
        protected override void OnDisable() => all.Remove(this);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
    }

    // Mouse only: enter/exit over the topmost UI hit, down/up/click with the left button, selection on press.
    public class StandaloneInputModule : BaseInputModule
    {
        PointerEventData pointer;

        /// <summary>
        /// No drag, drop, scroll, submit, cancel or keyboard navigation events are sent here, all
        /// of which Unity's StandaloneInputModule sends.
        /// </summary>
        public override void Process()
        {
            var system = eventSystem;
            if (pointer == null) pointer = new PointerEventData(system);
            Vector2 pos = Input.mousePosition;
            pointer.delta = pos - pointer.position;
            pointer.position = pos;
            var hits = new List<RaycastResult>();
            system.RaycastAll(pointer, hits);
            pointer.pointerCurrentRaycast = hits.FirstOrDefault();
            GameObject over = pointer.pointerCurrentRaycast.gameObject;
            EnterExit(over);

            if (Input.GetMouseButtonDown(0))
            {
                pointer.Reset();
                pointer.button = PointerEventData.InputButton.Left;
                pointer.pressPosition = pos;
                pointer.eligibleForClick = true;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != system.currentSelectedGameObject) system.SetSelectedGameObject(null, pointer);
                GameObject press = ExecuteEvents.ExecuteHierarchy(over, pointer, ExecuteEvents.pointerDownHandler);
                pointer.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                pointer.rawPointerPress = over;
                pointer.clickTime = Time.unscaledTime;
                // Every press resets clickCount to 1 here; Unity counts up quick repeated clicks.
                pointer.clickCount = 1;
            }
            if (Input.GetMouseButtonUp(0) && pointer.eligibleForClick)
            {
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (click != null && pointer.pointerPress == click) ExecuteEvents.Execute(click, pointer, ExecuteEvents.pointerClickHandler);
                pointer.eligibleForClick = false;
                pointer.pointerPress = null;
                pointer.rawPointerPress = null;
            }
        }

        void EnterExit(GameObject target)
        {
            if (target == pointer.pointerEnter) return;
            Transform common = null;
            for (Transform t = target != null ? target.transform : null; t != null && common == null; t = t.parent)
                if (pointer.pointerEnter != null && pointer.pointerEnter.transform.IsChildOf(t)) common = t;
            for (Transform t = pointer.pointerEnter != null ? pointer.pointerEnter.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, pointer, ExecuteEvents.pointerExitHandler);
                pointer.hovered.Remove(t.gameObject);
            }
            pointer.pointerEnter = target;
            for (Transform t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
                pointer.hovered.Add(t.gameObject);
            }
        }
    }
}
