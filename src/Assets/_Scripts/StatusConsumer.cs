/*
 * Forwards unit navigation events from the game's message bus to the Navigate component of the
 * unit each event names. It handles events only between OnEnable and OnDisable, and Awake also
 * stores this object's Grid in a global field.
 */
using Apex.Messages;
using Apex.Services;
using UnityEngine;
using UnityEngine.Events;

public class StatusConsumer : MonoBehaviour, IHandleMessage<UnitNavigationEventMessage> {


	void Awake() {
	
		// Awake runs before OnEnable, so this field is set before any message arrives.
		Global.gridComponent = this.GetComponent<Grid>();
		this.gameObject.hideFlags = HideFlags.NotEditable;
	}

	void OnEnable() {

		GameServices.messageBus.Subscribe<UnitNavigationEventMessage>(this);
	}

	private void OnDisable() {

		GameServices.messageBus.Unsubscribe<UnitNavigationEventMessage>(this);
	}

	public void Handle(UnitNavigationEventMessage message) {

		switch (message.eventCode) {

			case UnitNavigationEventMessage.Event.DestinationReached:
				// Events with a null entity are ignored.
				if (message.entity != null) {
					message.entity.GetComponent<Navigate>().DestinationReached();
				}
				break;
			case UnitNavigationEventMessage.Event.StoppedUnitOutsideGrid:
				Debug.Log("Unit is outside of grid", message.entity);
				if (message.entity != null) {
					// A unit off the grid is moved to the world origin, then handled as having no
					// route.
					message.entity.transform.position = Vector3.zero;
					message.entity.GetComponent<Navigate>().StoppedNoRouteExists();
					}
				break;
			case UnitNavigationEventMessage.Event.StoppedDestinationBlocked:
				if (message.entity != null) {
					message.entity.GetComponent<Navigate>().DestinationBlocked();
					}
				break;
			case UnitNavigationEventMessage.Event.StoppedNoRouteExists:
				if (message.entity != null) {
					message.entity.GetComponent<Navigate>().StoppedNoRouteExists();
					}
				break;
			case UnitNavigationEventMessage.Event.Stuck:
				Debug.Log("Unit is stuck", message.entity);
				if (message.entity != null) {
					Debug.Log("Unit is stuck", message.entity);
					// Stuck units get the same response as units with no route.
					message.entity.GetComponent<Navigate>().StoppedNoRouteExists();
					}
				break;
		}
	}
}
