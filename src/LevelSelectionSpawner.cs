/*
 * Spawns a column of level buttons, either as world-space objects in Awake or as UI children of a
 * scroll view in Start, depending on SpawnInCanvas. Every spawned button is kept in levelButtons.
 * In canvas mode, Start enables the layout group, and half a second later SpawnEssentials tweens
 * the scroll view near its top; PlaceExtraLevel can append more buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using DG.Tweening;

public class LevelSelectionSpawner : MonoBehaviour
{
    public int numberOfLevels = 50;
    public GameObject buttonLevelUI;
    public GameObject buttonLevel;
    private List<GameObject> levelButtons = new List<GameObject>();
    public float distanceNextButton = 10;

    public GameObject skipLinePrefab;
    public RectTransform scrollRectTransform;
    public VerticalLayoutGroup content;

    public ScrollRect myScrollrect;
    public RectTransform scrollPanel; //to hold the scroll panel
    public RectTransform contentPanel; //use to populate the content panel with prefabs
    public bool SpawnInCanvas;

    public float startPositionY;

    public float MinY { get; private set; }
    public float MaxY { get; private set; }

    private void Awake()
    {
        if(!SpawnInCanvas)
        {
            for (int i = 0; i < numberOfLevels; i++)
            {
                // Buttons are stacked downward: with startPositionY 0 and distanceNextButton 10,
                // index 3 sits at y -30.
                GameObject buttonTemporary = Instantiate(buttonLevel, new Vector3(0f, (startPositionY - (i * (distanceNextButton))), 0f), Quaternion.identity); //specifies position that level buttons spawn
                levelButtons.Add(buttonTemporary);
            }
            // MinY takes the first button's y, which is the highest when distanceNextButton is
            // positive; this indexing needs numberOfLevels of at least one.
            MinY = levelButtons[0].transform.position.y;
            MaxY = levelButtons[levelButtons.Count - 1].transform.position.y;
        }

    }
    void Start()
    {
        if (SpawnInCanvas)
        {
            for (int i = 0; i < numberOfLevels; i++)
            {
                GameObject buttonTemporary = Instantiate(buttonLevelUI, Vector3.zero, Quaternion.identity, scrollRectTransform);
                // Indices above 10 get a non-interactable button, index 10 is enlarged and tinted
                // green, and indices 0 to 9 stay as spawned.
                if (i > 10)
                {
                    buttonTemporary.transform.GetChild(0).GetComponent<Button>().interactable = false;
                }
                if (i == 10)
                {
                    buttonTemporary.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta *= 1.5f;
                    buttonTemporary.transform.GetChild(0).GetComponent<Image>().color = Color.green;
                }
                levelButtons.Add(buttonTemporary);
            }
        }
        content.enabled = true;
        // The method is looked up by its name string, so renaming SpawnEssentials breaks this
        // call.
        Invoke("SpawnEssentials", 0.5f);
    }

    private void SpawnEssentials() //need to invoke this function with 0.5seconds delay so that the UI doesn't spawn all over each other
    {
        if (SpawnInCanvas)
        {
            float contentPanelHeight = contentPanel.sizeDelta.y;
            Vector3[] v = new Vector3[4];
            scrollPanel.GetWorldCorners(v);
            // World corner 1 is top-left and corner 0 is bottom-left, so this is the panel's world
            // height; both heights are only logged.
            float scrollPanelHeight = v[1].y - v[0].y;
            Debug.Log(0.8f);
            Debug.Log(contentPanelHeight + "<complete height | scrollpanel height: " + scrollPanelHeight);
            // A normalized position of 1 is the top, so 0.9 scrolls near the top over 0.1 seconds.
            myScrollrect.DOVerticalNormalizedPos(0.9f, 0.1f);
            Debug.Log("angle sprite spawned");
        }
    }

    public void PlaceExtraLevel()
    {
        // The new button goes after all existing ones, with no lock or highlight styling.
        GameObject buttonTemporary = Instantiate(buttonLevelUI, Vector3.zero, Quaternion.identity, scrollRectTransform);
        levelButtons.Add(buttonTemporary);

    }

    void Update()
    {
    }
}
