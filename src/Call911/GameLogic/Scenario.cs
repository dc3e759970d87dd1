namespace Call911.GameLogic
{
    /// <summary>
    /// A campaign city, locked until the one before it is done.
    /// </summary>
    public class Scenario
    {
        public string cityName;
        public string cityId;
        public bool locked = true;
        // pending #4

        public Scenario()
        {
        }

        public Scenario(string cityName, string cityId)
        {
            this.cityName = cityName;
            this.cityId = cityId;
        }
    }
}
