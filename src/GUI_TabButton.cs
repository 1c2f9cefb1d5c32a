/*
 * Tab button for the skill tree. CreateNewButton instantiates the "SkillTree/IconButton" prefab
 * and uses the tab index both as the id and as the frame for the circle, icon and flag sprites.
 * Each child sprite is found by name on first use and cached. setActive slides the flag and scales
 * the selection frame in or out over half a second.
 */
using UnityEngine;

public class GUI_TabButton : MonoBehaviour
{
    private const string tabButton = "SkillTree/IconButton";

    public int id { get; private set; }
    public bool isActive { get; private set; }
    public ParticleSystem effect;  // ссылка на эффект, проигрываемый при активации вкладки

    private PackedSprite icon_;
    private PackedSprite icon { get { if (icon_ == null) icon_ = Utils.bindObject<PackedSprite>("Icon", transform); return icon_; } }
    private PackedSprite circle_;
    private PackedSprite circle { get { if (circle_ == null) circle_ = Utils.bindObject<PackedSprite>("Icon_Circle", transform); return circle_; } }
    private GameObject selectedFrame_;
    private GameObject selectedFrame { get { if (selectedFrame_ == null) selectedFrame_ = transform.FindChild("Icon_Frame_Selected").gameObject; return selectedFrame_; } }
    private PackedSprite flag_;
    private PackedSprite flag { get { if (flag_ == null) flag_ = Utils.bindObject<PackedSprite>("Flag", transform); return flag_; } }

    public static GUI_TabButton CreateNewButton(int index) {
        // Loads the prefab from Resources by path and takes its GUI_TabButton component.
        GUI_TabButton tabButton = (Instantiate(Resources.Load(GUI_TabButton.tabButton)) as GameObject).GetComponent<GUI_TabButton>();
        tabButton.id = index;
        tabButton.setCircle(index);
        tabButton.setIcon(index);
        tabButton.setFlag(index);
        return tabButton;
    }

    public void setActive(bool active, bool animate = false) {
        if (active) {
            AnimatePosition.Do(flag.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(0, 0, 0), new EZAnimation.Interpolator(EZAnimation.quarticOut), 0.5f, 0);
            // The frame tween ignores time scale, so it also runs while the game is paused.
            iTween.ScaleTo(selectedFrame.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "ignoretimescale", true));
        }
        else {
            // An inactive tab moves the flag by its own height toward -z; activating the tab
            // brings it back to zero.
            AnimatePosition.Do(flag.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(0, 0, -1 * flag.height), new EZAnimation.Interpolator(EZAnimation.quarticOut), 0.5f, 0);
            iTween.ScaleTo(selectedFrame.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "ignoretimescale", true));
        }
        // isActive changes at once, before the tweens finish.
        isActive = active;
    }

    public void setIcon(int index) {
        setFrame(icon, index);
    }

    public void setCircle(int index) {
        setFrame(circle, index);
    }

    public void setFlag(int index)
    {
        setFrame(flag, index);
    }

    private void setFrame(PackedSprite sprite, int frameIdx) {
        // A missing child sprite is skipped without error.
        if (sprite != null) {
            sprite.SetFrame(frameIdx, 0);
        }
    }

    private void changeOffset(Vector3 newOffset, PackedSprite sprite) {
        sprite.SetOffset(newOffset);
    }

    public void playEffect() {
        // Acts directly on the effect assigned in the inspector.
        effect.Play();
    }

    public void stopEffect() {
        effect.Stop();
    }
}
