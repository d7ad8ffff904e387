/*
 * Keeps the distinct outfit JSON strings of killed enemies and saves them to, or loads them from,
 * killedEnemy.json in a per-platform folder, using Unity's JsonUtility in both directions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

//击杀敌人
[System.Serializable]
public class KilledEnemy
{
    [SerializeField]
    public List<string> enemyList;

    /// <summary>
    /// Creates the list on first use and skips a string already in it, so each outfit is stored
    /// once; the check is a linear scan.
    /// </summary>
    public void Add(string addEnemy)
    {
        if (enemyList == null)
        {
            enemyList = new List<string>();
        }

        foreach (var item in enemyList)
        {
            if (item == addEnemy)
            {
                //重复的敌人不再添加
                return;
            }
        }

        enemyList.Add(addEnemy);
    }
}

public class EnemyData
{
    //存
    public static void SaveEnemy(KilledEnemy killedEnemy)
    {
        string path = GetWritePath() + "/killedEnemy.json";
        FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        StreamWriter writer = new StreamWriter(fs);

        writer.Write(JsonUtility.ToJson(killedEnemy));
        writer.Close();
        fs.Close();
    }

    //取
    public static KilledEnemy GetEnemy()
    {
        // Stays null when no file exists; GameController.AddKilledEnemy creates a new KilledEnemy
        // in that case.
        KilledEnemy killedEnemy = null;

        string filePath = GetWritePath() + "/killedEnemy.json";

        if (File.Exists(filePath))
        {
            //流读取
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            StreamReader reader = new StreamReader(fs);
            string json = reader.ReadToEnd();
            killedEnemy = JsonUtility.FromJson<KilledEnemy>(json);
            reader.Close();
        }
        return killedEnemy;
    }

    public static string GetWritePath()
    {
        string path;
        // On iOS and Android the file goes under persistentDataPath; on every other platform it
        // goes under dataPath.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            path = Application.persistentDataPath;
        }
        else
        {
            path = Application.dataPath;
        }
        return path;
    }
}
