/*
 * Makes a tile a non-walkable obstacle that can join a group sharing one member list, an ID and a
 * layout. Regroup hands the same list to every member under a new ID taken from a static counter,
 * which ResetGroups sets back to zero. Clean detaches the other members from the group.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleMapTile : MapTile
{
    public enum GroupType
    {
        NONE = 0,
        LINE,
        TRIANGLE_TOP,
        TRIANGLE_DOWN
    };

    /// <summary>
    /// Getter for private List<ObstacleMapTile> m_group
    /// </summary>
    public List<ObstacleMapTile> Group {
        // Returns a copy, so callers cannot change the list the members share.
        get { return new List<ObstacleMapTile>(m_group); }
        private set { m_group = value; }
    }

    public int GroupID { get; private set; }
    public GroupType GroupLayout { get; private set; }

    public bool IsInGroup {
        // Both checks are needed: an empty list forces NONE, but a non-empty list can still arrive
        // with NONE, and that counts as not grouped.
        get { return m_group.Count > 0 && GroupLayout != GroupType.NONE; }
    }

    private List<ObstacleMapTile> m_group = new List<ObstacleMapTile>();
    private static int s_groupID;

    public override TileType Type
    {
        get { return TileType.OBSTACLE; }
    }

    public override bool Walkable
    {
        get { return false; }
    }

    public override void OnClick()
    {
        return;//Can't walk on me!
    }

    public static void ResetGroups()
    {
        s_groupID = 0;
    }

    public void SetGroup(List<ObstacleMapTile> p_group, GroupType p_layout = GroupType.NONE, int p_groupID = -1)
    {
        if(p_group == null || p_group.Count == 0)
        {
            // A new list: the old one is still shared by the other members.
            m_group = new List<ObstacleMapTile>();
            GroupID = -1;
            GroupLayout = GroupType.NONE;
        }
        else
        {
            m_group = p_group;
            GroupID = p_groupID;
            GroupLayout = p_layout;
        }

        name = this.ToString();
        SetDirty();
    }

    public static void Regroup(List<ObstacleMapTile> p_group, GroupType p_layout)
    {
        // The counter is increased before use, so after ResetGroups the first Regroup gives ID 1
        // and the next gives 2.
        s_groupID++;
        foreach(ObstacleMapTile obstacle in p_group)
        {
            obstacle.SetGroup(p_group, p_layout, s_groupID);
        }
    }

    public override string ToString()
    {
        string s = base.ToString();
        if(!IsInGroup)
            return s;

        return string.Format("{0} (#{1})", s, GroupID);
    }

    public override void Clean()
    {
        if (!IsInGroup)
            return;

        foreach(ObstacleMapTile obstacle in m_group)
        {
            if (obstacle == this)
                continue; //This is me

            // Each other member gets its own new empty list and ID -1, while this tile keeps its
            // list unchanged.
            obstacle.SetGroup(null);
        }
    }
}
