namespace Call911.GameLogic
{
    /// <summary>
    /// A campaign city, locked until the one before it is done. Scenario maps have their own map
    /// id, one of Scenarios, and the city's name and country to look it up by.
    /// </summary>
    public class Scenario
    {
        /// <summary>
        /// The maps made for scenarios; each name is also the map's id.
        /// </summary>
        public enum Scenarios
        {
            campaign_miami,
            campaign_detroit
        }

        public string cityId;
        public bool locked = true;
        public Scenarios scenario;
        public City city = new City();
        /// <summary>
        /// Set when the map has day and night backgrounds rather than one.
        /// </summary>
        public string dayRoadsChart;
        /// <summary>
        /// The map is fetched from the resource server rather than the CDN.
        /// </summary>
        public bool noDownload;

        public Scenario()
        {
        }

        public Scenario(string cityName, string cityId)
        {
            city.name = cityName;
            this.cityId = cityId;
        }
    }

    public class City
    {
        public string name = "";
        public string country = "";

        public string GetName()
        {
            return name;
        }

        public string GetCountry()
        {
            return country;
        }
    }
}
