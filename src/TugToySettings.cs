using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pre-made and exposed representation of what goes into a round.
/// </summary>
[System.Serializable]
public class TugToyRound
{
    #region TugToyRound Variables

    /// <summary>
    /// Fraction of the whole play area, so 0.25 is a quarter of it.
    /// </summary>
    public float    m_CorrectAreaSize = 0.25f; // 25%
    public int      m_ScoreAwarded = 10;
    public float    m_PlayerStrength = 10;
    public float    m_DogStrength = 10;
    /// <summary>
    /// The spot shifts by a random amount in [-value, value]; 0.08 moves it at most 8% either way.
    /// </summary>
    public float    m_CorrectSpotOffsetMax = 0.08f; // 8% (min, max are calculated as a random value between -m_CorrectSpotOffset, m_CorrectSpotOffset)

    #endregion

    public TugToyRound Copy() { return (TugToyRound)MemberwiseClone(); }
}

/// <summary>
/// Wrapper class.
/// </summary>
public class TugToySettings : MinigameSettings
{
    #region TugToySettings Variables

    // Each of the TugToyRounds to set to m_CurrentRound
    public TugToyRound          m_DefaultRound;
    public List<TugToyRound>    m_Rounds;
    
    // The sounds that is played while the Dog is doing idle
    public List<AudioClip>      m_IdleDogSounds;
    public List<AudioClip>      m_PullDogAudioSounds;
    public List<AudioClip>      m_TugToyStretchSounds;

    // The audio that played when the player or dog wins
    public AudioClip            m_PlayerWinningAudioClip;
    public AudioClip            m_WarmAreaAudioClip;
    public AudioClip            m_DogWinningAreaAudioClip;

    // Game Main settings...
    public AudioClip            m_RoundWonAudioClip;
    public MiniGameMain.C_VOGroup   m_VOEventRoundWon;
    public AudioClip            m_RoundLostAudioClip;
    public AudioClip            m_RoundLostDogAudioClip;
    public MiniGameMain.C_VOGroup   m_VOEventRoundLost;

    /// <summary>
    /// Lower floor as a fraction of the game, for when past-round changes keep shrinking the
    /// correct area.
    /// </summary>
    public float                m_CorrectAreaMinSize = 0.05f; // 5% (of the game)
    // If the player won, after a bit, move on to the next round
    public bool                 m_AutomaticallyContinueToNextRound = true;
    public int                  m_MaxLostRounds = 5;

    // How far you have to go until it is considered a pull (20% of the game)
    public float                m_PullActiveThreshold = 0.2f;
    // How quickly the Tug Toy goes back to center position
    public float                m_ReturnToCenterSpeed = 1.5f;
    // How quickly the Tug Toy changes direction on change (when crossing over the thresholds)
    public float                m_PullChangeSpeed = 5.0f;
    // The variable changes for when the player/dog keeps WINNING
    public float                m_PastRoundCorrectAreaSizeChange = -0.07f; // 7% inbetween
    /// <summary>
    /// Added to the score each further round, so 10 becomes 12, then 14.
    /// </summary>
    public int                  m_PastRoundCorrectScoreAwardedChange = 2;
    public float                m_PastRoundCorrectSpotOffsetChange = 0.04f; // 4%

    // Template prefabs for the Tug Toy
    public GameObject           m_TugToyOnePrefab;
    public GameObject           m_TugToyTwoPrefab;
    public GameObject           m_TugToyThreePrefab;

    #endregion
}
