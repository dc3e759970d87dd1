using System;
using Call911.Police;

namespace Call911.Managers
{
    public class GameEvents
    {
        /// <summary>
        /// A unit was selected, or null when the selection was cleared.
        /// </summary>
        public event Action<PoliceBase> OnPoliceSelect;

        public void RaiseOnPoliceSelect(PoliceBase police)
        {
            if (OnPoliceSelect != null)
            {
                OnPoliceSelect(police);
            }
        }
    }
}
