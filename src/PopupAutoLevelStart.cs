/*
 * Lets the user pick a starting normal level, a bonus level and a star count, shows each choice in
 * its text field, then hands them to the automated tester and hides the popup. Level buttons
 * change a counter and then go through a clamping helper that also refreshes the text. Star
 * buttons set the count directly. StartAutoPlay reads the fields as they stand when it is called.
 */
using MazeGame.Managers;
using TMPro;
using UnityEngine;

public class PopupAutoLevelStart : MonoBehaviour
{
    [SerializeField] private AutomatedTesting automatedTesting;
    
    [SerializeField] private TextMeshProUGUI txtNormalLevel;
    [SerializeField] private TextMeshProUGUI txtBonusLevel;
    [SerializeField] private TextMeshProUGUI txtStars;
    
    private int normalLevel = 1;
    private int bonusLevel = 0;

    private int stars = 3;

    public void StartAutoPlay()
    {
        automatedTesting.CurrentBonusLevel = bonusLevel;
        // The popup counts normal levels from 1 but the tester is given a 0-based index, so level
        // 1 becomes 0.
        automatedTesting.CurrentLevelToTest = normalLevel - 1;
        automatedTesting.NumberOfStarsToTest = stars;
        automatedTesting.AutoTestAllLevels();
        ClosePopup();
    }
    
    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    public void Set1StarAutoPlay()
    {
        stars = 1;
        txtStars.text = stars.ToString();
    }
    public void Set2StarAutoPlay()
    {
        stars = 2;
        txtStars.text = stars.ToString();
    }
    public void Set3StarAutoPlay()
    {
        stars = 3;
        txtStars.text = stars.ToString();
    }

    public void IncreaseNormalLevel()
    {
        normalLevel++;
        SetNormalLevel();
    }

    public void IncreaseManyNormalLevel()
    {
        normalLevel += 10;
        SetNormalLevel();
    }
    
    
    
    public void DecreaseNormalLevel()
    {
        normalLevel--;
        SetNormalLevel();
    }

    public void DecreaseManyNormalLevel()
    {
        normalLevel -= 10;
        SetNormalLevel();
    }

    private void SetNormalLevel()
    {
        // Caps at the current world's level count first, then raises to at least 1. With 25
        // levels, 20 plus 10 gives 30, which becomes 25.
        if (WorldLevelDefinitionManager.Instance.GetNumberOfLevelsInWorld(LevelManager.Instance.CurrentWorldNr) < normalLevel )
        {
            normalLevel = WorldLevelDefinitionManager.Instance.GetNumberOfLevelsInWorld(LevelManager.Instance.CurrentWorldNr);
        }
        
        if (normalLevel < 1)
        {
            normalLevel = 1;
        }
        txtNormalLevel.text = normalLevel.ToString();
    }

    public void IncreaseBonusLevel()
    {
        bonusLevel ++;
        SetBonusLevel();
    }
    
    public void DecreaseBonusLevel()
    {
        bonusLevel --;
        SetBonusLevel();
    }

    private void SetBonusLevel()
    {
        // Bonus level has only a lower bound of 0 and no upper cap.
        if (bonusLevel < 0)
        {
            bonusLevel = 0;
        }
        txtBonusLevel.text = bonusLevel.ToString();
    }



}
