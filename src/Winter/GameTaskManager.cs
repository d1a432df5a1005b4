using UnityEngine;
using SolneZa;
using COW;

namespace Winter
{
	/** 某种游戏中各种玩法的管理器。管理任务
	 * 
	 */
	public class GameTaskManager : MonoBehaviour
	{
		//获取任务类型
		private enum EGameTaskType
		{
			Main = 0, // 主线任务
			Daily = 1, // 日常任务
			Invalid = 255, // 非法任务
		}

		/** id不大于1000的是主线任务，
			不大于10000的是日常任务
		 */ 
		EGameTaskType GetTaskTypeByID(uint id)
		{
			if (id <= 1000)
			{
				return EGameTaskType.Main;
			}
			else if (id <= 10000)
			{
				return EGameTaskType.Daily;
			}
			return EGameTaskType.Invalid;
		}

		public static GameTaskManager Instance
		{
			get
			{
				if (mInstance == null)
				{
					// This is a MonoBehaviour created with AddComponent on its own GameObject.
					mInstance = new GameObject("GameTaskManager").AddComponent<GameTaskManager>();
				}
				return mInstance;
			}

		}

		private static GameTaskManager mInstance = null;
	}
}
