namespace RalraRix.Data
{
    /// <summary>
    /// One named value of a PropertyMap.
    /// </summary>
    public class Property
    {
        public object Value { get; set; }
    }
}
