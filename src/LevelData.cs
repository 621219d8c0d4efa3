/*
 * Holds the raw level JSON strings and the index of the current one. initialize copies the
 * serialized text assets. When the flag is set, a coroutine then overlays them with readable files
 * from StreamingAssets in natural sort order; that overlay finishes after initialize returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using System.Collections;

public class LevelData : MonoBehaviour 
{

	public bool m_loadLevelsFromStreamingAssets;
    [SerializeField]
    List<TextAsset> m_levels;

    List<string> m_levelStrings;
    TextAsset[] testLevels;
    int m_currentIndex;

    public void initialize()
    {
        m_levelStrings = new List<string>();
        for(int i = 0; i < m_levels.Count; i++)
        {
            m_levelStrings.Add(m_levels[i].text);
        }
        if(m_loadLevelsFromStreamingAssets)
            StartCoroutine(loadTestLevels());
    }

    public IEnumerator loadTestLevels()
    {

        List<string> paths = Directory.GetFiles(Application.streamingAssetsPath).ToList();
        List<string> files = new List<string>();
        for (int i = 0; i < paths.Count; i++)
        {
            string file = Path.GetFileName(paths[i]);

            // Hidden files and Unity .meta companion files are skipped.
            if (file.StartsWith(".", System.StringComparison.CurrentCulture))
                continue;
            if (file.Contains(".meta"))
                continue;
            files.Add(file);
        }
        // CustomSort compares embedded numbers by value, so level2 comes before level10.
        files = files.CustomSort().ToList();
        List<string> levelContents = new List<string>();
        for (int i = 0; i < files.Count; i++)
        {
            string pathName = "file://" + Path.Combine(Application.streamingAssetsPath, files[i]);
            WWW data = new WWW(pathName);

            yield return data;

            // A file is kept only if it loads without error and its text contains 'level'.
            if (string.IsNullOrEmpty(data.error) && !string.IsNullOrEmpty(data.text) && data.text.Contains("level"))
            {
                levelContents.Add(data.text);
            }
            data.Dispose();
        }
        // When more files are loaded than built-in levels exist, they replace the whole list.
        // Otherwise they overwrite the first entries, and the remaining built-in levels stay.
        if (levelContents.Count > m_levelStrings.Count)
        {
            m_levelStrings.Clear();
            m_levelStrings.AddRange(levelContents);
        }
        else
        {
            for (int i = 0; i < levelContents.Count; i++)
            {
                m_levelStrings[i] = levelContents[i];
            }
        }
    }

	public void setCurrentLevel( int p_level )
	{
		m_currentIndex = p_level;
	}

	public string getCurrent()
	{
		// Throws if the index is outside the list; setCurrentLevel does not check it.
		return m_levelStrings[ m_currentIndex ];
	}

    public int getCount() { return m_levelStrings.Count; }

    public int getCurrentIndex() { return m_currentIndex; }
}
