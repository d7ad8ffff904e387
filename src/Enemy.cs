/*
 * Drives one spawned enemy: it dresses itself with a random outfit from GameController, walks left
 * at the speed GameController gave it, and dies when the player is in a slash state with a landed
 * hit within 4 units. A kill adds a score that grows with closeness, knocks the body back with a
 * DOTween move, records the outfit JSON as killed, and destroys the object when the move ends.
 * Once dead it skips all later checks and movement, so only the tween moves it.
 */
using UnityEngine;
using DG.Tweening;
using Assets.HeroEditor.Common.CharacterScripts;

public class Enemy : MonoBehaviour
{
    private Animator anim;
    private Transform player;
    private Animator playerAnim;
    private AudioSource audio;
    private bool isDie = false;

    //移动速度
    private float moveSpeed;

    // Start is called before the first frame update
    void Start()
    {
        isDie = false;
        audio = GetComponent<AudioSource>();
        anim = GetComponentInChildren<Animator>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        playerAnim = player.GetComponentInChildren<Animator>();
        Character c = GetComponent<Character>();
        // RandomEnemey reads GameController's sprite collection, which GameController sets in its
        // own Start before any enemy is spawned from its Update.
        c.LoadFromJson(GameController.Instance.RandomEnemey());
        anim.SetBool("Run", true);

    }

    public void SetMoveSpeed(float speed)
    {
        moveSpeed = speed;
    }

    // Update is called once per frame
    void Update()
    {
        // On game over the enemy stops its run animation and no longer moves.
        if (GameController.Instance.IsGameOver)
        {
            anim.SetBool("Run", false);
            return;
        }

        if (isDie == true)
        {
            //不再处理后续行为
            return;
        }
        AnimatorStateInfo asi = playerAnim.GetCurrentAnimatorStateInfo(0);
        // The player's IsHit is set by its "Hit" animation event and cleared once the slash ends,
        // so a kill needs both the slash state and the landed hit.
        if (asi.IsName("SlashMelee1H") || asi.IsName("SlashMelee2H") || asi.IsName("SlashMeleePaired"))
        {
            if (player.GetComponent<PlayerController>().IsHit)
            {
                float dis = Vector2.Distance(transform.position, player.position);
                if (dis <= 4)
                {
                    audio.Play();
                    // Closer kills score more: at distance 1.5 this gives (4 - 1.5) * 10 = 25, and
                    // at exactly 4 it gives 0.
                    int addScore = (int)((4 - dis) * 10);
                    GameController.Instance.AddScore(addScore);
                    isDie = true;
                    // With its collider off, the dying body can't touch the player's trigger and
                    // end the game.
                    transform.GetComponent<BoxCollider2D>().enabled = false;
                    anim.SetBool("Run", false);
                    anim.SetBool("DieBack", true);
                    // The knockback goes right of the player by (4 - dis) * 20, e.g. 50 units at
                    // distance 1.5, over 2 seconds.
                    transform.DOMove(player.position + Vector3.right * (4 - dis) * 20, 2).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                    GameController.Instance.AddKilledEnemy(GetComponent<Character>().ToJson());
                }
            }
        }
        
        transform.Translate(Vector3.left * moveSpeed * Time.deltaTime);
    }
}
