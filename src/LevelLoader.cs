/*
 * Moves levels between XML text or files and the GridManager's entity dictionary, keeping
 * listManager's current level metadata in step. LoadLevel replaces all entities, then links each
 * snake to its goal and colour before the grid rebuilds its cells; SaveCurrentLevel writes them
 * back as item elements. The Add methods place new pieces in the first free spot and register them
 * in both the dictionary and the grid cells, and LoadLocalLevelList rebuilds the level list from
 * the designer folder.
 */
using UnityEngine;
using System.Linq;
using System.Xml;
using System.IO;

public class LevelLoader
{
    private GridManager gm;
    /// <summary>
    /// Snake colours are indexed by Id - 1, so Ids 1 to 4 map to green, yellow, red and blue.
    /// </summary>
    string[] colors = { "green", "yellow", "red", "blue" };

    //Constructor
    public LevelLoader(GridManager gm)
    {
        this.gm = gm;
		// In the Windows editor with an empty list, seeds one downloaded level entry at index 0.
		if (Application.platform == RuntimePlatform.WindowsEditor && listManager.Levels.Count == 0)
		{
			listManager.Levels.Add(new LevelInfo() { Filename = @"24_346aeef9501f5793123fcbfd47eb8928d378c1a6", Solution = @"snake_1:s|snake_1:e|snake_1:s", Folder = Settings.LevelsDownloadFolder, BestMoves = 3 , ExistsLocally = true});
			listManager.LevelIndex = 0;
		}
    }

    public void SaveCurrentLevel(string filenameNoExtension)
    {
		//After saving a level, set CurrentLevel stuff.
        listManager.CurrentLevel.Filename = filenameNoExtension;
        listManager.CurrentLevel.Folder = Settings.LevelsDesignerFolder;
        listManager.CurrentLevel.AuthoredName = filenameNoExtension;

        FileHelper.EnsureFolderExists(Settings.LevelsDesignerFolder);
        // For example, the name foo gives persistentDataPath/designer folder/foo.xml; doc.Save
        // replaces any existing file there.
        string path = string.Format("{0}/{1}/{2}.xml", Application.persistentDataPath, Settings.LevelsDesignerFolder, filenameNoExtension);

        XmlDocument doc = new XmlDocument();
        doc.AppendChild(doc.CreateElement("level"));
        XmlElement root = doc.DocumentElement;
        // Optional metadata is written only when set; an Id of 0 counts as unset.
        if (!string.IsNullOrEmpty(listManager.CurrentLevel.Author))
        {
            root.SetAttribute("author", listManager.CurrentLevel.Author);
        }
        if (!string.IsNullOrEmpty(listManager.CurrentLevel.Email))
        {
            root.SetAttribute("email", listManager.CurrentLevel.Email);
        }
        if (!string.IsNullOrEmpty(listManager.CurrentLevel.DeviceId))
        {
            root.SetAttribute("device_id", listManager.CurrentLevel.DeviceId);
        }
        if (!string.IsNullOrEmpty(listManager.CurrentLevel.Version))
        {
            root.SetAttribute("version", listManager.CurrentLevel.Version);
        }
        if (listManager.CurrentLevel.Id != 0)
        {
            root.SetAttribute("level_id", listManager.CurrentLevel.Id.ToString());
        }

        foreach (Entity entity in gm.entities.Values)
        {
            XmlElement entityXml = doc.CreateElement("item");
            entity.WriteDataToXmlNode(entityXml);
            doc.DocumentElement.AppendChild(entityXml);
        }
        doc.Save(path);
    }

    public void LoadLevel(string levelContent)
    {
        XmlDocument doc = new XmlDocument();
        // A null resolver stops the parser from fetching external resources the document refers
        // to.
        doc.XmlResolver = null;
        doc.LoadXml(levelContent);

        XmlElement root = doc.DocumentElement;
        // Attributes missing from the file leave the current level's earlier values in place.
        if (root.HasAttribute("author"))
        {
            listManager.CurrentLevel.Author = root.Attributes["author"].Value;
        }
        if (root.HasAttribute("email"))
        {
            listManager.CurrentLevel.Email = root.Attributes["email"].Value;
        }
        if (root.HasAttribute("device_id"))
        {
            listManager.CurrentLevel.DeviceId = root.Attributes["device_id"].Value;
        }
        if (root.HasAttribute("version"))
        {
            listManager.CurrentLevel.Version = root.Attributes["version"].Value;
        }
        if (root.HasAttribute("level_id"))
        {
            var id = root.Attributes["level_id"].Value;
            // The literal dunno is skipped; any other id that is not a number makes int.Parse
            // throw.
            if (id != "dunno")
            {
                listManager.CurrentLevel.Id = int.Parse(id);
            }
        }

        // Entities are keyed by Name; snakes and goals load as type_Id, e.g. goal_2.
        gm.entities.Clear();
        foreach (XmlNode node in doc.SelectNodes("level/item"))
        {
            Entity entity = Entity.CreateEntityFromXml((XmlElement)node);
            gm.entities.Add(entity.Name, entity);
        }

        // Linking runs only after all items are added, since a goal may come after its snake in
        // the file; each snake needs an item named goal_ plus its Id.
        foreach (var item in gm.entities.Values.Where(e => e.CellType == CellType.snake))
        {
            var snake = item as SnakeEntity;
            snake.Goal = gm.entities["goal_" + snake.Id] as SnakeEntity;
            snake.Color = colors[snake.Id - 1];
        }

        // Cells are rebuilt only after the entities are complete and linked, and the freshly
        // loaded level is then marked unmodified.
        gm.InitializeCellList();
        Settings.SetVal("IsDirty", false);
    }

    public SnakeEntity AddSnakeToBoard( int tParam)
    {
        SnakeEntity snake = new SnakeEntity(CellType.snake, tParam);
        snake.AbsoluteAnchorPosition = Pair.Zero;
        SnakeEntity goal = new SnakeEntity(CellType.goal, tParam);
        goal.AbsoluteAnchorPosition = Pair.Zero;
        // The snake is written to cells before the goal is placed; if the goal finds no room, the
        // snake is deleted again and null is returned, so no snake is left without a goal.
        bool placed = gm.PlaceInFirstFreeLocation(snake);
        if(placed) 
        {
            gm.SetIdToFirstFree(snake);
            snake.Name = string.Format("{0}_{1}", snake.CellType, snake.Id);
            snake.Color = colors[snake.Id - 1];

            gm.entities.Add(snake.Name, snake);
            gm.WriteEntityToCells(snake);

            bool placedGoal = gm.PlaceInFirstFreeLocation(goal);
            if (placedGoal)
            {
                // The goal shares the snake's Id, e.g. snake_2 and goal_2, which the goal lookup
                // in LoadLevel depends on.
                goal.Id = snake.Id;
                goal.Name = string.Format("{0}_{1}", goal.CellType, goal.Id);
                gm.entities.Add(goal.Name, goal);
                gm.WriteEntityToCells(goal);
                snake.Goal = goal;
                return snake;
            }
            else
            {
                gm.DeleteEntity(snake);
            }
        }
        return null;
    }

    public SnakeEntity AddDudToBoard(int tParam)
    {
        SnakeEntity dud = new SnakeEntity(CellType.dud, tParam);
        dud.AbsoluteAnchorPosition = Pair.Zero;
        bool placed = gm.PlaceInFirstFreeLocation(dud);
        if (placed)
        {
            // Duds get an Id and a name the same way snakes do, but no goal, and are always gray.
            gm.SetIdToFirstFree(dud);
            dud.Name = string.Format("{0}_{1}", dud.CellType, dud.Id);
            dud.Color = "gray";

            gm.entities.Add(dud.Name, dud);
            gm.WriteEntityToCells(dud);
            return dud;
        }
        return null;
    }

    public Entity AddEntityToBoard(CellType cellType)
    {
        Entity entity = new Entity(cellType);
        bool placed = gm.PlaceInFirstFreeLocation(entity);
        if(placed)
        {
            gm.entities.Add(entity.Name, entity);
            // Rotators are also tracked in the grid's Rotators list; other plain entities keep
            // their type-plus-hash Name.
            if(cellType ==  CellType.rotator)
            {
                gm.Rotators.Add( entity);
            }
            gm.WriteEntityToCells(entity);
            return entity;
        }
        return null;
    }

    /// <summary>
    /// Replaces the level list with one entry per file in the designer folder, using the file name
    /// without extension as both names, and resets the index to 0.
    /// </summary>
    public static void LoadLocalLevelList()
    {
        FileHelper.EnsureFolderExists(Settings.LevelsDesignerFolder);
        listManager.Levels.Clear();
        listManager.LevelIndex = 0;
        foreach (string file in Directory.GetFiles(Path.Combine(Application.persistentDataPath, Settings.LevelsDesignerFolder)))
        {
            listManager.Levels.Add(new LevelInfo() { AuthoredName = Path.GetFileNameWithoutExtension(file),  Filename = Path.GetFileNameWithoutExtension(file), Folder = Settings.LevelsDesignerFolder , ExistsLocally = true });
        }
    }
}
