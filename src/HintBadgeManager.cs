/*
 * Shows numbered hint badges from a pool of five scene objects, taken in order. AddBadge activates
 * the next badge and writes the step number into its txtStepNumber text. For wall elements it also
 * adjusts that text's rotation or scale. It then turns the badge and text to match the swipe
 * direction. Once the counter passes five, calls return without showing anything.
 */
using MazeGame.Core;
using TMPro;
using UnityEngine;

public class HintBadgeManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _hintStep1;

    [SerializeField]
    private GameObject _hintStep2;

    [SerializeField]
    private GameObject _hintStep3;

    [SerializeField]
    private GameObject _hintStep4;

    [SerializeField]
    private GameObject _hintStep5;

    /// <summary>
    /// GetNextHintBadge increments this before choosing, so the first call yields step 1.
    /// </summary>
    private int _lastActiveStep = 0;

    public void AddBadge(int stepNumber, Transform transformToAdd, bool wallElement, SwipeDirection swipeDirecton = SwipeDirection.NONE)
    {
        GameObject hintBadge = GetNextHintBadge();
        if (hintBadge != null)
        {
            SetupHintBadge(hintBadge, stepNumber, swipeDirecton, transformToAdd, wallElement);
        }
    }

    private void SetupHintBadge(GameObject hintBadge, int stepNumber, SwipeDirection swipeDirection, Transform transformToAdd, bool wallElement)
    {
        hintBadge.SetActive(true);

        if (wallElement)
        {
            // A parent named "Right" only rotates the text. Other walls first copy the wall's
            // scale onto the text. In both cases the text turns ±90 degrees when the grandparent's
            // rotation quaternion has a nonzero z.
            if (transformToAdd.parent.name == "Right")
            {
                if (transformToAdd.parent.parent.transform.localRotation.z != 0)
                {
                    hintBadge.transform.Find("txtStepNumber").transform.localEulerAngles =
                        new Vector3(0, 0, 90);
                }
            }
            else
            {
                hintBadge.transform.Find("txtStepNumber").localScale = transformToAdd.localScale;
                if (transformToAdd.parent.parent.transform.localRotation.z != 0)
                {
                    hintBadge.transform.Find("txtStepNumber").transform.localEulerAngles =
                        new Vector3(0, 0, -90);
                }
            }
        }

        hintBadge.transform.Find("txtStepNumber").GetComponent<TextMeshPro>().text = stepNumber.ToString();
        // If we have the swipe direction defined then we should should set an imager arrow in the given direction
        SetSwipeDirection(swipeDirection, hintBadge.transform, hintBadge.transform.Find("txtStepNumber").transform);
    }

    private void SetSwipeDirection(SwipeDirection swipeDirection, Transform badge, Transform txt)
    {
        int txtRotation = 0, badgeRotation = 0;
        badge.Find("Arrow").gameObject.SetActive(true);
        switch (swipeDirection)
        {
            case SwipeDirection.RIGHT:
                txtRotation = 90; badgeRotation = -90;
                break;
            case SwipeDirection.LEFT:
                txtRotation = -90; badgeRotation = 90;
                break;
            case SwipeDirection.DOWN:
                txtRotation = -180; badgeRotation = 180;
                break;
            //If we are not doing a swipe then we don't set an arrow image
            case SwipeDirection.NONE:
                badge.Find("Arrow").gameObject.SetActive(false);
                break;
        }
        // Rotate is relative, so these turns add to any existing rotation. For example, RIGHT
        // turns the badge -90 and its child text +90, cancelling out on the text. Directions
        // without a case keep both angles at 0 and leave the arrow shown.
        txt.Rotate(0, 0, txtRotation);
        badge.Rotate(0, 0, badgeRotation);
    }

    private GameObject GetNextHintBadge()
    {
        _lastActiveStep++;
        switch (_lastActiveStep)
        {
            case 1: return _hintStep1;
            case 2: return _hintStep2;
            case 3: return _hintStep3;
            case 4: return _hintStep4;
            case 5: return _hintStep5;
            default: return null;
        }
    }
}
