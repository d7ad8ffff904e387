// The host: does the part of the Unity player and of the two scene files. It builds StartScene and
// GameScene from the game's classes, loads StartScene, runs frames at a fixed step, reads the
// player's input as typed lines and after each prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.HeroEditor.Common.CharacterScripts;
using HeroEditor.Common;
using HeroEditor.Common.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// One frame is 0.02 s of game time; Do always steps one frame and wait adds the rest, so wait
    /// 1 runs 50 frames in all.
    /// </summary>
    public const float FrameTime = 0.02f;
    private const string Commands = "commands: start, tap, wait SECONDS, restart, life, menu, choose N, quit";

    public static void Main()
    {
        Boot();
        Console.WriteLine(Commands);
        Console.WriteLine(Screen());
        string line;
        // Reading stops at the end of input or at a line that trims to quit; every other line, an
        // empty one included, is echoed and answered.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(Do(line));
        }
    }

    // Registers both scenes and opens StartScene with the ad object, which keeps itself across loads.
    public static void Boot()
    {
        // Everything is destroyed first, kept objects too, so a second Boot starts from an empty
        // world; PlayerPrefs are left as they are.
        Engine.Unload(true);
        SceneManager.Register("StartScene", BuildStartScene);
        SceneManager.Register("GameScene", BuildGameScene);
        SceneManager.LoadScene("StartScene");
        new GameObject("Admob").AddComponent<AdmobHelper>();
        // One frame runs before the first screen so that AtlasPanel's Start has placed the atlas
        // entries.
        Engine.Step(FrameTime);
    }

    // Carries out one typed command, runs its frames, and tells what the screen shows.
    public static string Do(string command)
    {
        // An empty line gives a null verb, which falls to the default case and prints the command
        // list; a missing argument becomes an empty string.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string error = Run(words.FirstOrDefault(), words.Skip(1).FirstOrDefault() ?? "");
        Engine.Step(FrameTime);
        return (error == null ? "" : error + "\n") + Screen();
    }

    private static string Run(string verb, string argument)
    {
        // All four lookups happen before the switch, so each guard sees the screen as the last
        // frame left it.
        StartPanel start = Object.FindObjectOfType<StartPanel>();
        GameObject hero = GameObject.FindGameObjectWithTag("Player");
        GameOverPanel over = Object.FindObjectOfType<GameOverPanel>();
        EnemyChoose[] entries = Object.FindObjectsOfType<EnemyChoose>();
        switch (verb)
        {
            // When a guard fails, the switch goes on to the later case that names the same verb
            // and answers that the button is missing.
            case "start" when start != null:
                start.StartButtonClick();
                return null;
            case "tap" when hero != null:
                // The attack button: the hero's Animator plays the slash of its look's weapon type.
                hero.GetComponent<Animator>().Play("Slash" + hero.GetComponent<Character>().WeaponType);
                return null;
            case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // Starts at 1 because Do steps one more frame afterwards: wait 1 rounds 1 / 0.02
                // to 50, runs 49 steps here and 1 in Do; zero or negative seconds run none here.
                for (int i = 1; i < Math.Round(seconds / FrameTime); i++)
                {
                    Engine.Step(FrameTime);
                }
                return null;
            case "restart" when over != null:
                over.ReStartButtonClick();
                return null;
            case "life" when over != null:
                over.LiftButtonClick();
                return null;
            case "menu" when over != null:
                over.MenuButtonClick();
                return null;
            // N counts from 1 in the order Screen lists the entries; the click lands at the
            // entry's position and goes to the first collider there that Engine.Click finds.
            case "choose" when int.TryParse(argument, out int n) && n >= 1 && n <= entries.Length:
                Engine.Click(entries[n - 1].transform.position);
                return null;
            case "start": case "tap": case "restart": case "life": case "menu": case "choose":
                return "no such button on this screen";
            default:
                // Unknown verbs, and wait without a number that parses, print the command list,
                // since wait is not among the verbs above.
                return Commands;
        }
    }

    public static string Screen()
    {
        string scene = SceneManager.GetActiveScene().name;
        List<string> lines = new List<string> { "scene " + scene };
        if (scene == "StartScene")
        {
            EnemyChoose[] entries = Object.FindObjectsOfType<EnemyChoose>();
            // Only live entries count: the template made in BuildStartScene is a prefab, so only
            // AtlasPanel's clones appear.
            lines.Add("[start]  atlas: " + (entries.Length == 0 ? "empty" : entries.Length + " looks"));
            for (int i = 0; i < entries.Length; i++)
            {
                lines.Add("  " + (i + 1) + ": " + Look(entries[i].GetComponent<Character>()));
            }
            return string.Join("\n", lines);
        }
        GameController game = GameController.Instance;
        Transform hero = GameObject.FindGameObjectWithTag("Player").transform;
        lines.Add("score " + game.scoreText.text + ", hero at x " + Number(hero.position.x) + ", " + Look(hero.GetComponent<Character>()) + "  [tap]");
        foreach (GameObject foe in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            // A foe is reported as dying while its Animator bool DieBack is set; a bool never set
            // reads false.
            bool dying = foe.GetComponent<Animator>().GetBool("DieBack");
            lines.Add("  foe " + Number(Vector2.Distance(foe.transform.position, hero.position)) + " away" + (dying ? ", dying" : ""));
        }
        if (game.gameOverPanel.activeSelf)
        {
            GameOverPanel panel = game.gameOverPanel.GetComponent<GameOverPanel>();
            // The image's x scale starts at 0 in BuildGameScene, so the record note appears only
            // while the image is active and its scale has grown past 0.
            float effect = panel.historyHitImage.activeSelf ? panel.historyHitImage.transform.localScale.x : 0;
            lines.Add("game over: score " + panel.scoreText.text + ", best " + panel.hirstoryScoreText.text
                + (effect > 0 ? ", new record! (effect at " + Number(effect) + ")" : "") + "  [restart] [life] [menu]");
        }
        return string.Join("\n", lines);
    }

    // What the player sees of a look: its weapon type, helmet, armour and weapon.
    private static string Look(Character c)
    {
        // The look is read back through its JSON; a Character that was never loaded has an empty
        // map and reads as the default look.
        SerializableDictionary<string, string> look = JsonUtility.FromJson<SerializableDictionary<string, string>>(c.ToJson());
        return look.Count == 0 ? "default look" : c.WeaponType + " " + look["Helmet"] + " " + look["Armor"] + " " + look["PrimaryMeleeWeapon"];
    }

    private static string Number(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    private static void BuildStartScene()
    {
        new GameObject("StartPanel").AddComponent<StartPanel>();
        GameObject atlas = new GameObject("AtlasPanel");
        // AtlasPanel lays its entries out 2 units apart from here, so look 3 stands at x 0.
        atlas.transform.position = new Vector3(-4, 1);
        // The template is a prefab, out of the scene; its EnemyChoose is copied into each clone
        // that AtlasPanel makes.
        GameObject entry = CharacterObject(Engine.Prefab("AtlasEnemy"));
        entry.AddComponent<EnemyChoose>();
        atlas.AddComponent<AtlasPanel>().enemyPrefab = entry;
    }

    private static void BuildGameScene()
    {
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(6, 1, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<FllowPlayer>();

        GameObject hero = CharacterObject(new GameObject("Hero") { tag = "Player" });
        hero.AddComponent<AnimationEvents>();
        hero.AddComponent<PlayerController>();
        foreach (string state in new[] { "SlashMelee1H", "SlashMelee2H", "SlashMeleePaired" })
        {
            // Each slash lasts 0.5 s and fires a Hit event about 0.25 s in; the Animator sends it
            // as CustomEvent, which AnimationEvents passes on.
            AnimationEvent hit = new AnimationEvent { time = 0.25f, functionName = "CustomEvent", stringParameter = "Hit" };
            hero.GetComponent<Animator>().clips.Add(new AnimationClip { name = state, length = 0.5f, events = new[] { hit } });
        }

        for (int i = 0; i < FloorControl.MODEL_NUM; i++)
        {
            GameObject floor = new GameObject("Floor" + i);
            floor.transform.position = new Vector3(i * FloorControl.WIDTH, -1);
            floor.AddComponent<FloorControl>();
        }

        // Placeholder sprite ids in place of the asset's art.
        SpriteCollection sprites = new GameObject("SpriteCollection").AddComponent<SpriteCollection>();
        foreach (FieldInfo field in typeof(SpriteCollection).GetFields())
        {
            // Five ids, such as Helmet1 to Helmet5, go into each public list field; the pattern
            // test ends the loop at once for a field that is not such a list.
            for (int i = 1; i <= 5 && field.GetValue(sprites) is List<SpriteGroupEntry> list; i++)
            {
                list.Add(new SpriteGroupEntry(field.Name + i));
            }
        }

        GameObject panel = new GameObject("GameOverPanel");
        // Set inactive before the GameOverPanel is added, so its Awake and OnEnable wait until the
        // game shows the panel.
        panel.SetActive(false);
        GameOverPanel over = panel.AddComponent<GameOverPanel>();
        over.scoreText = Label("GameOverScore");
        over.hirstoryScoreText = Label("HistoryScore");
        over.historyHitImage = new GameObject("HistoryHitImage");
        over.historyHitImage.SetActive(false);
        over.historyHitImage.transform.localScale = Vector3.zero;

        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.scoreText = Label("Score");
        game.gameOverPanel = panel;
        // The enemy template is a prefab; Instantiate copies its tag, so every clone is found by
        // Screen under Enemy.
        game.enemyPrefab = CharacterObject(Engine.Prefab("Enemy"));
        game.enemyPrefab.tag = "Enemy";
        game.enemyPrefab.AddComponent<AudioSource>();
        game.enemyPrefab.AddComponent<Enemy>();
    }

    // A HeroEditor character with its Animator and a 1 by 2 box collider.
    private static GameObject CharacterObject(GameObject go)
    {
        go.AddComponent<Character>();
        go.AddComponent<Animator>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        return go;
    }

    private static Text Label(string name) => new GameObject(name).AddComponent<Text>();
}
