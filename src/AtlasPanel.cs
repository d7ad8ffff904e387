using UnityEngine;
using Assets.HeroEditor.Common.CharacterScripts;

/// <summary>
/// Start-scene atlas: shows every saved killed-foe look in a row, and a click on one makes it the
/// hero's look for the next run.
/// </summary>
public class AtlasPanel : MonoBehaviour
{
    // Character prefab with an EnemyChoose and a collider
    public GameObject enemyPrefab;

    private KilledEnemy killedEnemy;

    void Start()
    {
        killedEnemy = EnemyData.GetEnemy();
        if (killedEnemy == null)
        {
            //还没有击杀过敌人
            return;
        }
        for (int i = 0; i < killedEnemy.enemyList.Count; i++)
        {
            GameObject enemy = Instantiate(enemyPrefab);
            enemy.transform.position = transform.position + Vector3.right * i * 2;
            enemy.GetComponent<Character>().LoadFromJson(killedEnemy.enemyList[i]);
            EnemyChoose choose = enemy.GetComponent<EnemyChoose>();
            choose.Index = i;
            choose.AtlasPanel = this;
        }
    }

    public void ChooseEnemy(int index)
    {
        PlayerPrefsUtils.SetPlayerChoose(killedEnemy.enemyList[index]);
    }
}
