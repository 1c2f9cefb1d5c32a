/*
 * SetStars shows the first starsCount star objects. ActivateStars switches on the first child of a
 * star only when that star is shown and its index is below the count.
 */
using UnityEngine;

public class GUI_StarsPanel : MonoBehaviour
{
    public GameObject[] stars;

    public void SetStars(int starsCount)
    {
        for (int i = 0; i < stars.Length; i++) stars[i].SetActive(i < starsCount);
    }

    public void ActivateStars(int starsCount)
    {
        for (int i = 0; i < stars.Length; i++)
            stars[i].transform.GetChild(0).gameObject.SetActive(stars[i].activeSelf && i < starsCount);
    }
}
