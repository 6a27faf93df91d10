namespace ValviNia.Analytics.Tracker
{
    public interface IConfigurable
    {
        Configuration Configuration { get; set; }
    }
}
