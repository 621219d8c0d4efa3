/*
 * Decodes a level's JSON text into its size, start cell, turn timing and one string grid per
 * layer, plus connections and node paths. Each named layer is stored run-length encoded and
 * expanded into a height-by-width grid; a missing or empty layer is filled with '-'. The y
 * coordinates of connections and paths are flipped by subtracting them from height. decode also
 * sets the static walk phases on Character.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level
{
    /// <summary>
    /// This order fixes the index of each grid in level, since decode reads the layers in this
    /// sequence.
    /// </summary>
    public static string[] LAYER_NAMES = { "background", "tile", "entity", "playerMissile", "enemyMissile", "levelControl" };

    public string name;
    public int width, height, startX, startY, turnFrames;
    public List<string[,]> level;
    public List<Connection> connections;
    public List<NodePath> paths;

    public void decode(string p_json)
    {
        // The root must be an object with 'level' and 'layers' objects; 'conn' and 'paths' may be
        // absent.
        var jsonRoot = Json.Deserialize(p_json) as IDictionary;
        var jsonLevel = jsonRoot["level"] as IDictionary;
        var jsonConns = jsonRoot["conn"] as IList;
        var jsonPaths = jsonRoot["paths"] as IList;

        name = getString(jsonLevel, "name");
        width = getInt(jsonLevel, "width");
        height = getInt(jsonLevel, "height");
        startX = getInt(jsonLevel, "startX");
        startY = getInt(jsonLevel, "startY");
        turnFrames = getInt(jsonLevel, "turnFrames");
        Character.playerWalkPhase = getInt(jsonLevel, "playerWalkPhase");
        Character.enemyWalkPhase = getInt(jsonLevel, "enemyWalkPhase");

        level = new List<string[,]>();
        var jsonLayers = jsonRoot["layers"] as IDictionary;
        {
            List<string> cells = null;
            string[,] grid = null;
            string jsonString = string.Empty;
            for (int i = 0; i < LAYER_NAMES.Length; i++)
            {
                // Grids are indexed [row, column], that is [y, x].
                grid = new string[height, width];
                jsonString = getString(jsonLayers, LAYER_NAMES[i]);
                if (string.IsNullOrEmpty(jsonString))
                {
                    for (int j = 0; j < height; j++)
                    {
                        for (int k = 0; k < width; k++)
                        {
                            grid[j, k] = "-";
                        }
                    }
                }
                else
                {
                    // Cells are read row by row: row j, column k is element k + j*width, so with
                    // width 4, row 1, column 2 is element 6. The expanded list must hold at least
                    // width*height entries.
                    cells = RLE.uncompress(jsonString, ':', ',');
                    for (int j = 0; j < height; j++)
                    {
                        for (int k = 0; k < width; k++)
                        {
                            grid[j, k] = cells[k + j * width];
                        }
                    }

                }
                level.Add(grid);
            }
        }

        string info = string.Empty;

        info += "CONNECTIONS\n";
        connections = new List<Connection>();
        if (jsonConns != null)
        {
            foreach (IDictionary jsonConn in jsonConns)
            {
                var connection = new Connection();
                // Y is flipped against height: with height 10, a stored y of 3 becomes 7.
                int sourceY = height - getInt(jsonConn, "sy");
                int targetY = height - getInt(jsonConn, "my");
                connection.source = new Vector2(getInt(jsonConn, "sx"), sourceY);
                connection.target = new Vector2(getInt(jsonConn, "mx"), targetY);
                connections.Add(connection);
                info += string.Format("{0} => {1}\n", connection.source, connection.target);
            }
        }

        info += "PATHS\n";
        paths = new List<NodePath>();
        if (jsonPaths != null)
        {
            foreach (IDictionary jsonPath in jsonPaths)
            {
                var path = new NodePath();
                path.target = new Vector2(getInt(jsonPath, "x"), height - getInt(jsonPath, "y"));
                path.points = new List<Vector2>();
                var nodesArray = jsonPath["pts"] as IList;
                info += string.Format("target: {0}\n", path.target);
                foreach (IDictionary node in nodesArray)
                {
                    var point = new Vector2(getInt(node, "x"), height - getInt(node, "y"));
                    path.points.Add(point);
                    info += string.Format("node: {0}\n", point);
                }
                paths.Add(path);
            }
        }

        for (int l = 0; l < level.Count; l++)
        {
            info += string.Format("{0}\n", LAYER_NAMES[l]);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    info += string.Format("{0},", level[l][y, x]);
                }
                info += "\n";
            }
        }
    }

    string getString(IDictionary p_obj, string p_key)
    {
        // A missing key yields an empty string; a present value goes through ToString.
        if (p_obj.Contains(p_key))
            return p_obj[p_key].ToString();
        return string.Empty;
    }

    int getInt(IDictionary p_obj, string p_key)
    {
        // A missing key yields 0; a present value is parsed with int.Parse, which throws on text
        // such as a fractional number.
        if (p_obj.Contains(p_key))
            return int.Parse(p_obj[p_key].ToString());
        return 0;
    }
}
