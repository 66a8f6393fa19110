namespace MusicalBells.Services
{
    /// <summary>
    /// Settings kept on the device between runs.
    /// </summary>
    public interface IDeviceStorage
    {
        string this[string key] { get; set; }
        string Get(string key);
        void Put(string key, string value);
        bool Contains(string key);
        void Remove(string key);
    }
}
