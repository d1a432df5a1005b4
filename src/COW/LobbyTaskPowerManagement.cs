/*
 * Keeps the device screen from sleeping while this task runs and the app is in the foreground,
 * restoring the system sleep setting on pause or when the task ends.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
	internal class LobbyTaskPowerManagement : LobbyResidentTask
	{
		public override ELobbyTaskType GetTaskType()
		{
			return ELobbyTaskType.PowerManagement;
		}

		public override void OnStart()
		{
			PowerOn();
		}

		public override void OnEnd()
		{
			PowerOff();
		}

		public void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				PowerOff();
			}
			else
			{
				PowerOn();
			}
		}
		
		void PowerOn()
		{
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		void PowerOff()
		{
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
	}
}
