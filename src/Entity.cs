/*
 * Describes a board piece by its anchor cell and its block offsets from that anchor, and converts
 * it to and from an XML item element whose name and pos attributes carry its type and position.
 * CreateEntityFromXml picks SnakeEntity or plain Entity from the name, and the other constructors
 * build single-block pieces at offset zero.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Entity
{
    public List<Pair> RelativeBlockPositions;
    public Pair AbsoluteAnchorPosition; //anchor	
    public CellType CellType;
    public string Name;

    /// <summary>
    /// Leaves RelativeBlockPositions null; SnakeEntity's constructors, which run this first, fill
    /// it themselves.
    /// </summary>
    public Entity()
    {
        Name = CellType + GetHashCode().ToString();
    }

    public Entity(CellType cellType)
    {
        CellType = cellType;
        Name = CellType + GetHashCode().ToString();
        RelativeBlockPositions = new List<Pair>();
        RelativeBlockPositions.Add(Pair.Zero);
    }


    public Entity(XmlElement elem)
    {
        CellType = GetCellTypeFromString(elem.Attributes["name"].Value);
        Name = elem.Attributes["name"].Value + GetHashCode().ToString();
        AbsoluteAnchorPosition = PairFromString(elem.Attributes["pos"].Value);
        RelativeBlockPositions = new List<Pair>();
        RelativeBlockPositions.Add(Pair.Zero);
    }

    public virtual void WriteDataToXmlNode(XmlElement elem)
    {
        // Block, bounce and rotator are written as the bare type name so GetCellTypeFromString
        // maps them back on load; other kinds write Name.
        elem.SetAttribute("name", CellType == CellType.block || CellType == CellType.bounce || CellType == CellType.rotator ? CellType.ToString() : Name);
        elem.SetAttribute("pos", AbsoluteAnchorPosition.ToSerializationString());
    }

    /// <summary>
    /// Parses x|y text, e.g. 2|-1 gives (2, -1); int.Parse throws on a part that is not a number.
    /// </summary>
    public Pair PairFromString(string s)
    {
        string[] parts = s.Split('|');
        var x = int.Parse(parts[0]); 
        var y = int.Parse(parts[1]);
        return new Pair(x, y);
    }

    public static Entity CreateEntityFromXml(XmlElement elem)
    {
        Entity entity = null;
        // This is a substring test: any name found in this string, such as goal, yields a
        // SnakeEntity.
        if ("snake goal dud".Contains(elem.Attributes["name"].Value))
        {
            entity = new SnakeEntity(elem);
        }
        else
        {
            entity = new Entity(elem);
        }

        return entity;
    }


    public CellType GetCellTypeFromString(string s)
    {
        switch (s)
        {
            case "snake": return CellType.snake;
            case "goal": return CellType.goal;
            case "dud": return CellType.dud;
            case "block": return CellType.block;
            case "bounce": return CellType.bounce;
            case "rotator": return CellType.rotator;
            default: return CellType.empty;
        }
    }
}
