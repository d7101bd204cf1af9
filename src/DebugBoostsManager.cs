/*
 * Writes a log line for every boost init, activation and termination raised by the boosts manager
 * singleton. It subscribes while this component is enabled and unsubscribes when it is disabled.
 */
using UnityEngine;

public class DebugBoostsManager : MonoBehaviour
{
	private void Start()
	{
		// OnEnable runs before Start, so removing first keeps each handler registered once, and
		// Start gets a second chance to subscribe if the manager instance was still null during
		// OnEnable.
		UnsubscribeEvents();
		SubscribeEvents();
	}
	
	private void OnEnable()
	{
		SubscribeEvents();
	}
	
	private void OnDisable()
	{
		UnsubscribeEvents();
	}
	
	private void SubscribeEvents()
	{
		TDCore.BoostsManager boostsManager = TDCore.BoostsManager.Instance;
		
		// With no manager there is nothing to subscribe to, so the handlers stay unregistered.
		if(boostsManager == null)
		{
			return;
		}
		
		boostsManager.OnBoostInit.AddListener(OnBoostInit);
		boostsManager.OnBoostActivate.AddListener(OnBoostActivate);
		
		boostsManager.OnBoostTerminate.AddListener(OnBoostDeactivate);
    }
	
	private void UnsubscribeEvents()
	{
		TDCore.BoostsManager boostsManager = TDCore.BoostsManager.Instance;
		
		if(boostsManager == null)
		{
			return;
		}
		
		boostsManager.OnBoostInit.RemoveListener(OnBoostInit);
		boostsManager.OnBoostActivate.RemoveListener(OnBoostActivate);
		
		boostsManager.OnBoostTerminate.RemoveListener(OnBoostDeactivate);
    }	
	
	private void OnBoostInit(TDCore.IBoost boost)
	{
		Debug.Log("Boost Init: " + boost);
	}
	
	private void OnBoostActivate(TDCore.IBoost boost)
	{
		Debug.Log("Boost Activate: " + boost);
	}
	
	private void OnBoostDeactivate(TDCore.IBoost boost)
	{
		Debug.Log("Boost Deactivate: " + boost);
	}
}
