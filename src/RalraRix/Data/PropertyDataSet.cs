using System.Collections.Generic;

namespace RalraRix.Data
{
    /// <summary>
    /// A data table: one PropertyMap per row, keyed by the row's ID.
    /// </summary>
    public class PropertyDataSet
    {
        public PropertyDataSet()
        {
            Data = new Dictionary<string, PropertyMap>();
        }

        public Dictionary<string, PropertyMap> Data { get; private set; }
    }
}
