using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's UI: the boss panel and its enemy slider, the hp and mana sliders of the player PC,
/// and the panels that PanelChange switches between.
/// </summary>
public class UI_Controller : MonoBehaviour
{
    public Slider enemyhp;
    public GameObject bossHPPanel;

    public PlayerController PC;
    public Slider playerhp;
    public Slider playermana;

    public List<GameObject> panels;

    void Update()
    {
        if (PC != null)
        {
            playerhp.value = PC.hp / PC.maxhp;
            playermana.value = PC.mana / PC.maxmana;
        }
    }

    /// <summary>
    /// Shows the panel at index panel and hides the others.
    /// </summary>
    public void PanelChange(int panel)
    {
        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].SetActive(i == panel);
        }
    }
}
