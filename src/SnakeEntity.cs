/*
 * Models snakes, goals and duds as multi-block pieces whose shape comes from Type and is turned by
 * Rotation, and which carry an Id, a colour and an optional direction constraint. Both
 * constructors build the block offsets through CreateSubBlocksFromType, while the XML constructor
 * and WriteDataToXmlNode round-trip the t, r, id and c attributes. IsGoalFulfilled compares a
 * snake with its Goal cell by cell, and Clone copies the current block list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class SnakeEntity : Entity
{
    public enum DirectionConstraint
    {
        none,
        horizontal,
        vertical
    }

    public SnakeEntity Goal;
    public int Type = 1;
    public int Id = 1;
    public string Color;
	public int Rotation;
    public DirectionConstraint directionConstraint;

    /// <summary>
    /// The base constructor has already set Name from the default CellType, so callers rename it.
    /// Rotation is still 0 here, so the shape is built unrotated.
    /// </summary>
    public SnakeEntity(CellType cellType, int t)
    {
        CellType = cellType;
        Type = t;
        if (CellType == CellType.dud)
        {
            Color = "gray";
        }

        RelativeBlockPositions = new List<Pair>();
        CreateSubBlocksFromType();
    }

    public SnakeEntity(XmlElement elem)
    {
        CellType = GetCellTypeFromString(elem.Attributes["name"].Value);
        RelativeBlockPositions = new List<Pair>();
        if (CellType == CellType.dud)
        {
            Color = "gray";
        }
        // The t, r, id and pos attributes must be present, while c is optional and otherwise
        // leaves none. Rotation is read before CreateSubBlocksFromType because that method rotates
        // each offset by it.
        Type = int.Parse(elem.Attributes["t"].Value);
		Rotation = int.Parse (elem.Attributes["r"].Value);
        Id = int.Parse(elem.Attributes["id"].Value);
        if (elem.Attributes["c"] != null)
        {
            directionConstraint = DirectionConstraintFromString(elem.Attributes["c"].Value);
        }
        AbsoluteAnchorPosition = PairFromString(elem.Attributes["pos"].Value);
        CreateSubBlocksFromType();
        // Name is rebuilt as type_Id, e.g. snake_1, because the file stores only the type name.
        Name = string.Format("{0}_{1}", CellType, Id);
    }

    private string DirectionConstraintToString(DirectionConstraint constraint)
    {
        switch (constraint)
        {
            case DirectionConstraint.horizontal: return "h";
            case DirectionConstraint.vertical: return "v";
            // None becomes an empty string, which DirectionConstraintFromString reads back as
            // none.
            default: return string.Empty;
        }
    }

    private DirectionConstraint DirectionConstraintFromString(string s)
    {        
        switch(s)
        {
            case "h": return DirectionConstraint.horizontal;
            case "v": return DirectionConstraint.vertical;
            default: return DirectionConstraint.none;
        }
    }

    /// <summary>
    /// Offsets are x|y relative to the anchor; e.g. Type 2 gives (0,0) and (1,0), a two-block piece
    /// reaching one cell to the right. Only Types 1 to 8 define a shape, and each offset passes
    /// through Pair.RotatePairAroundZero with Rotation before it is added.
    /// </summary>
    private void CreateSubBlocksFromType()
    {
        List<string> subB = null;

        switch (Type)
        {
            case 1:
                subB = new List<string>()
                {
                    "0|0",
                };
                break;
            case 2:
                subB = new List<string>()
                {
                    "0|0",
                    "1|0",
                };
                break;
            case 3:
                subB = new List<string>()
                {
                    "0|0",
                    "0|1",
                    "-1|0",
                    "1|0",
                };
                break;
            case 4:
                subB = new List<string>()
                {
                    "0|0",
                    "0|1",
                    "1|0",
                    "2|0",
                };
                break;
            case 5:
                subB = new List<string>()
                {
                    "0|0",
                    "2|1",
                    "1|0",
                    "2|0",
                };
                break;
            case 6:
                subB = new List<string>()
                {
                    "0|0",
                    "0|1",
                    "1|0",
                    "1|1",
                };
                break;
            case 7:
                subB = new List<string>()
                {
                    "0|0",
                    "0|1",
                    "1|0",
                    "0|-1",
                    "-1|0",
                };
                break;
            case 8:
                subB = new List<string>()
                {
                    "0|0",
                    "0|1",
                    "1|0",
                };
                break;

        }


        foreach (string block in subB)
        {
            Pair relPos = PairFromString(block);
            Pair.RotatePairAroundZero(relPos, Rotation);
            RelativeBlockPositions.Add(relPos);
        }
	}

    public override void WriteDataToXmlNode(XmlElement elem)
    {
        // Goal and Color are not written, because LoadLevel restores them from the id.
        elem.SetAttribute("name", CellType.ToString());
        elem.SetAttribute("pos", AbsoluteAnchorPosition.ToSerializationString());
        elem.SetAttribute("t", Type.ToString());
        elem.SetAttribute("r", Rotation.ToString());
        elem.SetAttribute("id", Id.ToString());
        elem.SetAttribute("c", DirectionConstraintToString(directionConstraint));
    }

    /// <summary>
    /// The constructor's fresh shape is replaced by item.Clone() copies of the current block list,
    /// so the clone keeps any rotation already applied; Goal and directionConstraint keep their
    /// defaults.
    /// </summary>
    public SnakeEntity Clone()
    {
        var clone = new SnakeEntity(CellType, Type);
        clone.AbsoluteAnchorPosition = AbsoluteAnchorPosition;
        clone.Color = Color;
        clone.Id = Id;
        clone.Name = Name;
        clone.Rotation = Rotation;

        clone.RelativeBlockPositions = new List<Pair>();
        foreach (var item in RelativeBlockPositions)
        {
            clone.RelativeBlockPositions.Add(item.Clone());
        }
        return clone;
    }

    /// <summary>
    /// Returns true when every goal block's absolute cell is matched by some snake block, and extra
    /// snake blocks are allowed. E.g. a Type 1 goal at (3,2) and a Type 2 snake anchored at (2,2),
    /// which covers (2,2) and (3,2), give true. Goal must be set.
    /// </summary>
    public bool IsGoalFulfilled()
    {
        bool allCovered = true;
        foreach (var subB in Goal.RelativeBlockPositions)
        {
            Pair absPos = subB + Goal.AbsoluteAnchorPosition;
            bool isCovered = false;
            foreach (var current in RelativeBlockPositions)
            {
                Pair cPos = current + AbsoluteAnchorPosition;
                if(absPos == cPos)
                {
                    isCovered = true;
                    break;
                }
            }
            allCovered &= isCovered;

        }
        return allCovered;
    }
}
