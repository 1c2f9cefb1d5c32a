/*
 * Writes a star count to a SpriteText: count 3 with total 5 gives "3/5", while a total of 0 gives
 * just "3".
 */
using UnityEngine;

public class GUI_StarsCount : MonoBehaviour
{
    public SpriteText text_;
    private SpriteText text { get { if (text_ == null) text_ = GetComponent<SpriteText>(); return text_; } }

    public void SetStars(int count, int total = 0)
    {
        text.Text = count + (total > 0 ? string.Format("/{0}", total) : string.Empty);
    }
}
