/*
 * Runs the player: it loads the chosen character, runs right at moveSpeed until game over, and
 * exposes IsHit for enemies to read. IsHit is set by the "Hit" animation event and cleared on any
 * frame when animator layer 0 is not in a slash state, so it holds only during a slash that
 * landed. Touching an enemy trigger ends the game, and Reset brings the player back after a
 * revive.
 */
using UnityEngine;
using Assets.HeroEditor.Common.CharacterScripts;

public class PlayerController : MonoBehaviour
{
    private Animator anim;

    private AnimationEvents animEvent;

    //移动速度
    private float moveSpeed = 4;


    // Start is called before the first frame update
    void Start()
    {
        //加载选择的角色
        if (PlayerPrefsUtils.GetPlayerChoose() != "")
        {
            // An empty saved choice keeps the character as it is set up in the scene.
            Character c = GetComponent<Character>();
            c.LoadFromJson(PlayerPrefsUtils.GetPlayerChoose());
        }

        //加载动画
        anim = GetComponentInChildren<Animator>();
        animEvent = GetComponentInChildren<AnimationEvents>();
        anim.SetBool("Run", true);

        //播放动画事件
        animEvent.OnCustomEvent += HitEvent;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameController.Instance.IsGameOver)
        {
            return;
        }

        // Movement stops while the game is over and resumes once a revive clears the flag.
        transform.Translate(Vector3.right * Time.deltaTime * moveSpeed);


        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("SlashMelee1H") &&
            !anim.GetCurrentAnimatorStateInfo(0).IsName("SlashMelee2H") &&
            !anim.GetCurrentAnimatorStateInfo(0).IsName("SlashMeleePaired"))
        {
            // Clearing the flag outside the slash states keeps a landed hit from counting in a
            // later frame.
            isHit = false;
        }
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Dying enemies have their collider off, so only living enemies end the game.
        if (collision.tag == "Enemy")
        {
            anim.SetBool("Run", false);
            anim.SetBool("DieBack", true);
            GameController.Instance.GameOver();
        }
    }

    //增加移动速度 - 游戏难度加大
    public void AddMoveSpeed(float speed)
    {
        moveSpeed += speed;
    }

    public void Reset()
    {
        // Speed after a revive is 5, whatever it was before.
        moveSpeed = 5;
        anim.SetBool("DieBack", false);
        anim.SetBool("Run", true);
    }

    //动画攻击事件方法
    public void HitEvent(string eventName)
    {
        if (eventName == "Hit")
        {
            isHit = true;
        }
    }

    private bool isHit;
    public bool IsHit
    {
        get { return isHit; }
    }
}
