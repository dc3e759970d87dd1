/*
 * An empty singleton whose initialization hook does nothing.
 */
using Call911.General;
using Call911.GameLogic;

namespace Call911.Managers
{
	public class NotificationManager : Singleton<NotificationManager>
	{
		
		protected override void InitializeSingleton()
		{
		}
  	}
}
