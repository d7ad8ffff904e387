using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameOverPanel : MonoBehaviour
{
    /// <summary>
    /// 历史最高分数显示
    /// </summary>
    public Text hirstoryScoreText;

    public Text scoreText;

    /// <summary>
    /// 历史最高分数动画图片
    /// </summary>
    public GameObject historyHitImage;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Runs each time the panel is activated, so it refreshes on every game over. On the first
    /// activation Start runs Init again, but by then the record is already saved, so the effect
    /// doesn't play twice.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// Hiding the panel (a revive) stops the record effect's coroutine, so the effect ends here and
    /// doesn't show on a later panel.
    /// </summary>
    private void OnDisable()
    {
        historyHitImage.transform.DOKill();
        historyHitImage.transform.localScale = Vector3.zero;
    }

    void Init()
    {
        //获得分之类的
        int score = GameController.Instance.Score;
        //获取保存的历史最高得分
        int history_score = PlayerPrefsUtils.GetHistoryScore();
        hirstoryScoreText.text = history_score.ToString();
        scoreText.text = score.ToString();

        // Strictly greater: a tie neither replaces the record nor plays the effect. The text still
        // shows the old record.
        if (score > history_score)
        {
            //突破极限

            //替换历史最高分数
            PlayerPrefsUtils.SetHistoryScore(score);

            //播放一个特效
            historyHitImage.gameObject.SetActive(true);
            // Grows to full size over 1 s, holds for 2 s in Wait, then shrinks over 1 s.
            historyHitImage.transform.DOScale(1, 1).onComplete = () =>
            {
                StartCoroutine(Wait());
            };
        }

    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(2);
        historyHitImage.transform.DOScale(0, 1);
    }

    public void ReStartButtonClick()
    {
        GameController.Instance.ReStart();
    }
    public void LiftButtonClick()
    {
        GameController.Instance.Life();
    }
    public void MenuButtonClick()
    {
        SceneManager.LoadScene("StartScene");
    }
}
