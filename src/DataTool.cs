using System.Collections.Generic;
using RalraRix.Data;

/// <summary>
/// The game's data tables, each read once from the JSON text asset named after it in
/// Resources/Data, an object of rows keyed by ID. An unknown table or row gives an empty one.
/// </summary>
public class DataTool
{
    private Dictionary<string, PropertyDataSet> _tables = new Dictionary<string, PropertyDataSet>();

    public PropertyDataSet this[string dataSet]
    {
        get
        {
            PropertyDataSet table;
            if (!_tables.TryGetValue(dataSet, out table))
            {
                table = new PropertyDataSet();
                MiniJSON.JSON js = new DAO().LoadJSONObjectFromResources("Data/" + dataSet);
                foreach (KeyValuePair<string, object> row in js.fields)
                {
                    PropertyMap map = (PropertyMap)(row.Value as MiniJSON.JSON);
                    if (map != null)
                        table.Data.Add(row.Key, map);
                }
                _tables.Add(dataSet, table);
            }
            return table;
        }
    }

    public PropertyMap this[string dataSet, string id]
    {
        get
        {
            PropertyMap row;
            if (id != null && this[dataSet].Data.TryGetValue(id, out row))
                return row;
            return new PropertyMap();
        }
    }
}
