/*
 * Gives a SingleTrackSection an editable grid of tiles. It hides the section's own tiles and
 * places one copy of a tile template at each obstacle location. Each tile is named by row and
 * column, so its index can be read back from the name. Create adds this component to the section's
 * object and leaves the new tiles hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorTrackSection : MonoBehaviour
{
    [SerializeField] private SingleTrackSection m_section   = null;
    [SerializeField] private List<Tile> m_tiles             = null;

    public static EditorTrackSection Create(SingleTrackSection trackSection, GameObject trackTile)
    {
        EditorTrackSection editorSection = trackSection.gameObject.AddComponent(typeof(EditorTrackSection)) as EditorTrackSection;
        editorSection.Initialise(trackSection, trackTile);
        return editorSection;

    }

    public int Width { get { return m_section.EndWidth; } }

    public Locator Location(int index)
    {
        return m_section.Tiles.ObstacleLocation(index);
    }

    public void Initialise(SingleTrackSection section, GameObject trackTile)
    {
        m_section = section;
        m_section.Tiles.HideAllTiles();
        m_tiles = CreateTiles(section, trackTile);
        Hide();
    }

    private List<Tile> CreateTiles(SingleTrackSection section, GameObject tracktileTemplate)
    {
        List<Tile> tiles = new List<Tile>();

        for (int i = 0; i < section.Tiles.NumObstacleLocations; i++)
        {
            Tile tile = CreateTile(i, section.EndWidth, section.Tiles.ObstacleLocation(i), tracktileTemplate);

            tiles.Add(tile);
        }

        return tiles;
    }

    private Tile CreateTile(int tileIdx, int sectionWidth, Locator location, GameObject tileTemplate)
    {
        GameObject tileGameObject = Instantiate(tileTemplate) as GameObject;
        // The name is the row then the column, three digits each; width 5 and index 12 give
        // "002002". Width must be nonzero, and rows and columns must stay below 1000 for the split
        // to parse.
        tileGameObject.name = (tileIdx / sectionWidth).ToString("D3") + (tileIdx % sectionWidth).ToString("D3");
        Tile tile = tileGameObject.AddComponent<Tile>();
        location.Locate(tile.gameObject);
        return tile;
    }

    public void Show()
    {
        foreach (Tile tile in m_tiles)
        {
            tile.Show();
        }
    }

    public void Hide()
    {
        foreach (Tile tile in m_tiles)
        {
            tile.Hide();
        }
    }

    public bool Shown()
    {
        // Reads only the first tile, since Show and Hide change all tiles together; throws if the
        // section has no obstacle locations.
        return m_tiles[0].Shown();
    }

    public int RowIndexOf(Tile tile)
    {
        return int.Parse(tile.name.Remove(3));
    }

    public int InRowIndexOf(Tile tile)
    {
        return int.Parse(tile.name.Remove(0, 3));
    }

    public int IndexOf(Tile tile)
    {
        // Reverses the naming: "002002" with width 5 gives 2 * 5 + 2 = 12.
        return RowIndexOf(tile) * m_section.EndWidth + InRowIndexOf(tile);
    }
}
