/*
 * Applies display settings once per scene load. Awake sets the screen sleep timeout and the target
 * frame rate from the two enum fields, and Start then destroys the object.
 */
using UnityEngine;

namespace TDCore{

	[AddComponentMenu("TDCore/DisplayInitializer")]
	public class DisplayInitializer : MonoBehaviour 
	{
		public enum SleepMode{
			System,
			Never,
			Custom
		}
		
		public enum FrameratePolitics{
			Default,
			FPS_30,
			FPS_60
		}
		
		public SleepMode sleepMode;
		public FrameratePolitics framerate;
		/// <summary>
		/// Read only in Custom mode, where it is passed to Screen.sleepTimeout as seconds.
		/// </summary>
		[Range(30,300)] public int sleepTimeout = 150;
		
		private void Awake()
		{	
			switch(sleepMode)
			{
				case SleepMode.System: 	
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
					break;
				case SleepMode.Never:
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					break;
				case SleepMode.Custom:
					Screen.sleepTimeout = sleepTimeout;
					break;
				// The default branches catch only values outside the enum, such as a cast integer.
				default: 
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					break;
			}
			
			switch(framerate)
			{
				case FrameratePolitics.Default:
					// -1 leaves the platform's default frame rate in place.
					Application.targetFrameRate = -1;
					break;
				case FrameratePolitics.FPS_30: 
					Application.targetFrameRate = 30;
					break;
				case FrameratePolitics.FPS_60:
					Application.targetFrameRate = 60;
					break;
				default:
					Application.targetFrameRate = -1;
					break;
			}
		}
		
		private void Start()
		{
			Destroy(gameObject);
		}	
	}
}
