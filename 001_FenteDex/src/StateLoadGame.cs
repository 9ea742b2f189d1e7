/*
 * Holds four public progress flags for loading into the game; the constructor and Reset both set
 * every flag to false.
 */
using UnityEngine;
using FenteDex;

/// <summary>
/// from entering game to login success then waiting for account data
/// </summary>
public class StateLoadGame
{
    public bool LoginEnd;
    public bool ConfigReadyCharSelect;
    public bool LoadScene;
    public bool ConfigReadyEnterMainGame;

    public StateLoadGame()
    {
        Reset();
    }

    public void Reset()
    {
        LoginEnd = false;
        ConfigReadyCharSelect = false;
        LoadScene = false;
        ConfigReadyEnterMainGame = false;
    }
}
