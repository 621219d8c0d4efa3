using System.Collections.Generic;

/// <summary>
/// Run-length coding of a level layer: groups "id:count" split by a separator, a group without a
/// count is one cell.
/// </summary>
public class RLE
{
    public static List<string> uncompress(string p_data, char p_countSeparator, char p_groupSeparator)
    {
        List<string> l_cells = new List<string>();
        foreach (string l_group in p_data.Split(p_groupSeparator))
        {
            int l_index = l_group.LastIndexOf(p_countSeparator);
            if (l_index < 0)
            {
                l_cells.Add(l_group);
                continue;
            }
            string l_id = l_group.Substring(0, l_index);
            int l_count = int.Parse(l_group.Substring(l_index + 1));
            for (int i = 0; i < l_count; ++i)
            {
                l_cells.Add(l_id);
            }
        }
        return l_cells;
    }
}
