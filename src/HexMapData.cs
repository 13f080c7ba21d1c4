using System;
using System.Collections.Generic;

/// <summary>
/// A hex map as it is saved: its name and its nodes, written as JSON text, e.g.
/// {"MapName":"Tutorial","Nodes":[{"X":2,"Z":0,"Type":"Passable","Target":"Tutorial3","Cleared":false}]}.
/// A node keeps its point, type, target map and cleared flag; Graphic and Open are not saved.
/// </summary>
public class HexMapData : MiniJSON.JSONObject
{
    public string MapName;
    public List<HexNode> SerializedMapData = new List<HexNode>();

    public string serialized
    {
        get
        {
            List<object> nodes = new List<object>();

            foreach (HexNode node in SerializedMapData)
            {
                MiniJSON.JSON jnode = new MiniJSON.JSON();
                jnode["X"] = (long)node.Point.X;
                jnode["Z"] = (long)node.Point.Z;
                jnode["Type"] = node.TileType.ToString();
                jnode["Target"] = node.TargetMapName;
                jnode["Cleared"] = node.Cleared;
                nodes.Add(jnode);
            }

            MiniJSON.JSON json = new MiniJSON.JSON();
            json["MapName"] = MapName;
            json["Nodes"] = nodes;

            return json.serialized;
        }
    }

    /// <summary>
    /// Reads a map in the shape written by serialized; null when the JSON does not hold one (no
    /// node list, or a node without integer X and Z or a known Type).
    /// </summary>
    public static explicit operator HexMapData(MiniJSON.JSON json)
    {
        List<object> nodes = json["Nodes"] as List<object>;

        if (null == nodes)
        {
            return null;
        }

        HexMapData map = new HexMapData();
        map.MapName = json["MapName"] as string;

        foreach (object entry in nodes)
        {
            MiniJSON.JSON jnode = entry as MiniJSON.JSON;

            if (null == jnode || !(jnode["X"] is long) || !(jnode["Z"] is long) || !(jnode["Type"] is string)
                || !Enum.IsDefined(typeof(HexNode.Type), jnode["Type"]))
            {
                return null;
            }

            HexNode node = new HexNode();
            node.Point = new HexPoint((int)(long)jnode["X"], (int)(long)jnode["Z"]);
            node.TileType = (HexNode.Type)Enum.Parse(typeof(HexNode.Type), (string)jnode["Type"]);
            node.TargetMapName = jnode["Target"] as string;
            node.Cleared = jnode["Cleared"] is bool && (bool)jnode["Cleared"];
            map.SerializedMapData.Add(node);
        }

        return map;
    }
}
