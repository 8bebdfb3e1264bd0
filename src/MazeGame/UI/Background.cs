/*
 * Sets UI Image sprites from an inspector list: by index on this object's own Image, or one random
 * pick shared by its first three children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class Background : MonoBehaviour
    {
        public List<Sprite> Backgrounds;

        public void SetBackground(int index)
        {
            GetComponent<Image>().sprite = Backgrounds[index];
        }

        public void SetRandomBackground()
        {            
            // The int overload of Random.Range excludes the maximum, so the index runs from 0 to
            // Count - 1.
            int background = Random.Range(0, Backgrounds.Count);
            transform.GetChild(0).GetComponent<Image>().sprite = Backgrounds[background];        
            transform.GetChild(1).GetComponent<Image>().sprite = Backgrounds[background];        
            transform.GetChild(2).GetComponent<Image>().sprite = Backgrounds[background];        
        }
    }
}
