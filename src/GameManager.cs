/*
 * Keeps one shared GameManager reachable through instance, holds scene references for other
 * components, and on ResetGame reloads the active scene after fifteen seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public Grid grid;
    public UI_Controller UI;
    public GameObject playerPrefab;
    public GameObject currentPlayer;
    public int playerStartingSpellLeft = 1;

    private void Awake()
    {
        // The first manager to wake becomes instance; a later one stays in the scene but is not
        // reachable through it.
        if (!instance)
        {
            instance = this;
        }
    }

    private void Start()
    {
    }

    public void ResetGame()
    {
        StartCoroutine(WaitForReset());

    }

    public IEnumerator WaitForReset()
    {
        yield return new WaitForSeconds(15);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name); // reloads scene
    }
}
