/*
 * Runs one game session as a singleton found by the object name "GameController": it spawns
 * enemies on a timer in patterns, raises the spawn speed each second, keeps the score, and handles
 * game over, revive and restart. Each spawn tick acts on the current state; NOMARL spawns one
 * enemy and picks the next state at random, while the other states spawn their group and return to
 * NOMARL. Enemies read IsGameOver and call AddScore and AddKilledEnemy, and the player calls
 * GameOver on contact. It also builds random enemy outfits as character JSON from the sprite
 * collection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using HeroEditor.Common;
using HeroEditor.Common.Data;
using HeroEditor.Common.Enums;
using Assets.HeroEditor.Common.CharacterScripts;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    public static GameController _instance;
    public static GameController Instance
    {
        get
        {
            if (_instance==null)
            {
                // The first access looks the object up by name and caches it; the scene must hold
                // an object named "GameController" with this component.
                _instance = GameObject.Find("GameController").GetComponent<GameController>();
            }
            return _instance;
        }
    }

    //创建敌人的时间
    private float nomralTime = 4;

    //加速时间
    private float addSpeedTimer = 1;

    //敌人移动速度
    private float enemyMoveSpeed = 3;

    public GameObject enemyPrefab;

    private PlayerController player;

    private SpriteCollection sc;

    private bool isGameOver = false;

    public Text scoreText;

    public GameObject gameOverPanel;

    /// <summary>
    /// Starts at 0, so the first enemy spawns on the first Update; after that, spawns come every
    /// nomralTime (4) seconds.
    /// </summary>
    private float nomarlTimer;

    private int nomralCreateCount = 0;

    private CreateEnemyState state;


    //得分
    private int score;

    public int Score
    {
        get { return score; }
    }


    private KilledEnemy killedEnemy;

    enum CreateEnemyState
    {
        NOMARL,//普通
        CONTINUOUS,//连续
        CATCH_UP,//追赶
        SPEED//加速
    }

    // Start is called before the first frame update
    void Start()
    {
        sc = FindObjectOfType<SpriteCollection>();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        state = CreateEnemyState.NOMARL;
        scoreText.text = score.ToString();
        // Null when no save file exists yet.
        killedEnemy = EnemyData.GetEnemy();
    }

    // Update is called once per frame
    void Update()
    {
        if (isGameOver == true)
        {
            return;
        }

        // Enemy speed rises by 0.1 each second, e.g. 3 + 20 * 0.1 = 5 after 20 seconds; only
        // enemies spawned later get the new speed, since each enemy keeps the value passed to
        // SetMoveSpeed.
        addSpeedTimer -= Time.deltaTime;

        //每秒加速一次
        if (addSpeedTimer <= 0)
        {
            addSpeedTimer = 1;
            enemyMoveSpeed += 0.1f;
        }

        nomarlTimer -= Time.deltaTime;
        if (nomarlTimer <= 0)
        {
            // The timer restarts at the full interval, so any overshoot past zero is dropped.
            nomarlTimer = nomralTime;
            switch (state)
            {
                case CreateEnemyState.NOMARL:
                    CreateNomarl();
                    break;
                case CreateEnemyState.CONTINUOUS:
                    CreateContinuous();
                    break;
                case CreateEnemyState.CATCH_UP:
                    CreateCatchUp();
                    break;
                case CreateEnemyState.SPEED:
                    CreateSpeed();
                    break;
                default:
                    break;
            }
        }

    }

    //创建一个敌人
    public void CreateNomarl()
    {
        // Enemies appear 20 units ahead of the player at the player's height.
        Vector2 pos = new Vector2(player.transform.position.x + 20, player.transform.position.y);
        GameObject enemy = Instantiate(enemyPrefab);
        enemy.transform.position = pos;
        enemy.GetComponent<Enemy>().SetMoveSpeed(enemyMoveSpeed);
        // The integer Random.Range excludes its upper bound, so this yields 0 to 3 and, through
        // the enum order, any of the four states, NOMARL included.
        int num = Random.Range(0, 4);
        state = (CreateEnemyState)num;
    }

    //创建三个
    public void CreateContinuous()
    {
        var e1 = Instantiate(enemyPrefab);
        var e2 = Instantiate(enemyPrefab);
        var e3 = Instantiate(enemyPrefab);
        Vector2 pos = new Vector2(player.transform.position.x + 20, player.transform.position.y);

        e1.transform.position = pos;
        e1.GetComponent<Enemy>().SetMoveSpeed(enemyMoveSpeed);

        // The three enemies stand at player x + 20, + 24.5 and + 29, all at the same speed.
        pos.x += 4.5f;
        e2.transform.position = pos;
        e2.GetComponent<Enemy>().SetMoveSpeed(enemyMoveSpeed);

        pos.x += 4.5f;
        e3.transform.position = pos;
        e3.GetComponent<Enemy>().SetMoveSpeed(enemyMoveSpeed);

        state = CreateEnemyState.NOMARL;
    }

    //追赶
    public void CreateCatchUp()
    {
        var e1 = Instantiate(enemyPrefab);
        var e2 = Instantiate(enemyPrefab);
        Vector2 pos = new Vector2(player.transform.position.x + 20, player.transform.position.y);

        e1.transform.position = pos;
        // The front enemy is 1 slower and the one 5 units behind it is 3 faster, so the rear
        // closes on the front: with speed 3 that is 2 and 6, and the 5-unit gap closes in 5 / 4 =
        // 1.25 seconds.
        e1.GetComponent<Enemy>().SetMoveSpeed(enemyMoveSpeed - 1);

        pos.x += 5;
        e2.transform.position = pos;
        e2.GetComponent<Enemy>().SetMoveSpeed(enemyMoveSpeed + 3);

        state = CreateEnemyState.NOMARL;
    }

    //加速
    public void CreateSpeed()
    {
        var e1 = Instantiate(enemyPrefab);
        Vector2 pos = new Vector2(player.transform.position.x + 20, player.transform.position.y);

        e1.transform.position = pos;
        // One enemy far faster than the rest, e.g. 8.5 when the base speed is 3.
        e1.GetComponent<Enemy>().SetMoveSpeed(enemyMoveSpeed + 5.5f);

        state = CreateEnemyState.NOMARL;
    }
    //游戏结束
    public void GameOver()
    {
        // Stopping here freezes spawning, the player, enemies and the floor, since they all check
        // IsGameOver.
        isGameOver = true;
        gameOverPanel.SetActive(true);
        EnemyData.SaveEnemy(killedEnemy);

        //游戏结束播放插屏广告
        AdmobHelper.Instance.ShowInterstitial();
    }

    public bool IsGameOver
    {
        get { return isGameOver; }
    }

    public void AddScore(int score)
    {
        // The parameter hides the field of the same name, so the field is reached through this.
        this.score += score;
        scoreText.text = this.score.ToString();
    }

    //再玩一次
    public void ReStart()
    {
        // Reloading the scene rebuilds every object, so score, speed and timers all start over.
        SceneManager.LoadScene("GameScene");
    }

    public void Life()
    {
        //生命，看完视频继续游戏
        AdmobHelper.Instance.rewardCallbackEvent += () =>
        {
            // Removes every enemy on screen so the revived player doesn't touch one at once; spawn
            // speed and the spawn state carry on from before.
            GameObject[] enemy_array = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (var item in enemy_array)
            {
                Destroy(item);
            }
            // PlayerController.Reset sets its speed to 5 and switches its animation back to
            // running.
            player.Reset();
            gameOverPanel.SetActive(false);
            isGameOver = false;
        };
        AdmobHelper.Instance.ShowRewardedAd();
    }

    public void AddKilledEnemy(string addEnemy)
    {
        // Created on demand because GetEnemy returns null when no save file exists.
        if (killedEnemy == null)
        {
            killedEnemy = new KilledEnemy();
        }
        killedEnemy.Add(addEnemy);
    }

    public string RandomEnemey()
    {
        var values = new[]
{
            WeaponType.Melee1H,
            WeaponType.Melee2H,
            WeaponType.MeleePaired
        };
        // Enemies carry only melee weapons: one-handed, two-handed or paired.
        WeaponType wt = values[UnityEngine.Random.Range(0, values.Length)];
        var primary = GetWeaponCollection(wt);
        // Paired weapons draw both hands from the one-handed list, so primary and secondary can be
        // the same weapon.
        var secondary = GetWeaponCollection(wt);
        string primaryId = "";
        string secondaryId = "";
        string shieldId = "";
        // A one-handed enemy gets a shield, a two-handed one only a primary weapon, and a paired
        // one two weapons; slots not chosen stay empty strings.
        switch (wt)
        {
            case WeaponType.Melee1H:
                primaryId = primary[Random.Range(0, primary.Count)].Id;
                shieldId = sc.Shield[Random.Range(0, sc.Shield.Count)].Id;
                break;
            case WeaponType.Melee2H:
                primaryId = primary[Random.Range(0, primary.Count)].Id;
                break;
            case WeaponType.MeleePaired:
                primaryId = primary[Random.Range(0, primary.Count)].Id;
                secondaryId = secondary[Random.Range(0, secondary.Count)].Id;
                break;
        }

        // Head, body and bow always use the first entry of their lists, while ears, hair, helmet
        // and armor are picked at random; Enemy.Start reads this JSON back through
        // Character.LoadFromJson.
        var sd = new SerializableDictionary<string, string>
        {
            { "Head", sc.Head[0].Id + "#FFBE78FF" },

            { "Body", sc.Body[0].Id + "#FFBE78FF" },

            { "Ears", sc.Ears[Random.Range(0, sc.Ears.Count)].Id + "#FFBE78FF" },
            { "Hair", sc.Hair[Random.Range(0, sc.Hair.Count)].Id + "#17B619FF" },
            { "Beard", "" },

            { "Helmet", sc.Helmet[Random.Range(0, sc.Helmet.Count)].Id },
            { "Glasses", "" },
            { "Mask", "" },

            { "Armor", sc.Armor[Random.Range(0, sc.Armor.Count)].Id },

            { "PrimaryMeleeWeapon", primaryId },
            { "SecondaryMeleeWeapon", secondaryId },

            { "Cape", "" },
            { "Back", "" },
            { "Shield", shieldId },
            { "Bow", sc.Bow[0].Id },
            { "Firearms", "" },
            { "FirearmParams", "" },

            { "WeaponType", wt.ToString() },
            { "BodyScale", "{\"x\":1.0,\"y\":1.0}" },

            { "Expression", "Default" },
            { "Expression.Default.Eyebrows", "Basic/Eyebrows4" },
            { "Expression.Default.Eyes", "Basic/Female#00C8FFFF" },
            { "Expression.Default.Mouth", "Emoji/Greedy" },
            { "Expression.Angry.Eyebrows", "Basic/Angry" },
            { "Expression.Angry.Eyes", "" },
            { "Expression.Angry.Mouth", "Basic/Angry" },
            { "Expression.Dead.Eyebrows", "" },
            { "Expression.Dead.Eyes", "Basic/Dead#00C8FFFF" },
            { "Expression.Dead.Mouth", "Emoji/Dead" },
        };
        return JsonUtility.ToJson(sd);
    }

    /// <summary>
    /// Paired types reuse the one-handed lists; any type without a case throws
    /// NotSupportedException. This reads SpriteCollection.Instance rather than the sc field.
    /// </summary>
    private static List<SpriteGroupEntry> GetWeaponCollection(WeaponType weaponType)
    {
        switch (weaponType)
        {
            case WeaponType.Melee1H:
                return SpriteCollection.Instance.MeleeWeapon1H;
            case WeaponType.MeleePaired:
                return SpriteCollection.Instance.MeleeWeapon1H;
            case WeaponType.Melee2H:
                return SpriteCollection.Instance.MeleeWeapon2H;
            case WeaponType.Bow:
                return SpriteCollection.Instance.Bow;
            case WeaponType.Firearm1H:
                return SpriteCollection.Instance.Firearms1H;
            case WeaponType.FirearmPaired:
                return SpriteCollection.Instance.Firearms1H;
            case WeaponType.Firearm2H:
                return SpriteCollection.Instance.Firearms2H;
            case WeaponType.Supply:
                return SpriteCollection.Instance.Supplies;
            default:
                throw new System.NotSupportedException(weaponType.ToString());
        }
    }
}
