/*
 * Loads GameScene when the start button is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartPanel : MonoBehaviour
{
    public void StartButtonClick()
    {
        SceneManager.LoadScene("GameScene");
    }
}
