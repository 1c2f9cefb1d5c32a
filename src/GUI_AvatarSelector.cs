/*
 * Wraps one selectable avatar slot, whose visual parts are fixed child objects found by name. Each
 * part is looked up on first use and then cached. The cache check uses UnityEngine.Object's bool
 * conversion, so a destroyed child counts as missing and is looked up again. isSelect shows or
 * hides the Selector child, and isActive enables or disables the UIButton. Start pushes the
 * serialized flags through these setters, so values set in the inspector take visual effect.
 */
using UnityEngine;

public class GUI_AvatarSelector : MonoBehaviour
{
    private const string selectorName = "Selector";
    private const string buttonName = "Button";
    private const string avatarName = "Portrait";
    private const string iconName = "Icon";
    private const string circleName = "Circle";
    private const string innerCircle = "InnerBack";

    private GameObject selector_;
    private UIButton button_;
    private GameObject avatar_;
    private PackedSprite icon_;
    private PackedSprite circle_;
    private GameObject inner_;

    [SerializeField]
    private bool isSelect_ = false;

    [SerializeField]
    private bool isActive_ = false;

    public object selectorValue
    { get; set; }

    public GameObject selector
    {
        get
        {
            // The selector, button, avatar and inner getters call .gameObject on the lookup result
            // directly, so their child must exist.
            if (selector_ == false)
            {
                selector_ = gameObject.transform.FindChild(selectorName).gameObject;
            }
            return selector_;
        }
    }

    public UIButton button
    {
        get
        {
            if (button_ == false)
            {
                button_ = gameObject.transform.FindChild(buttonName).gameObject.GetComponent<UIButton>();
            }
            return button_;
        }
    }

    public GameObject avatar
    {
        get
        {
            if (avatar_ == false)
            {
                avatar_ = gameObject.transform.FindChild(avatarName).gameObject;
            }
            return avatar_;
        }
    }

    public PackedSprite icon
    {
        get
        {
            if (icon_ == false)
            {
                Transform iconTransform = transform.FindChild(iconName);
                // icon and circle return null when their child is absent. Because null is cached,
                // each later access searches again.
                if (iconTransform)
                {
                    icon_ = iconTransform.GetComponent<PackedSprite>();
                }
                else
                {
                    icon_ = null;
                }
            }
            return icon_;
        }
    }

    public PackedSprite circle
    {
        get
        {
            if (circle_ == false)
            {
                Transform circleTransform = transform.FindChild(circleName);
                if (circleTransform)
                {
                    circle_ = circleTransform.GetComponent<PackedSprite>();
                }
                else
                {
                    circle_ = null;
                }
            }
            return circle_;
        }
    }

    public GameObject inner
    {
        get
        {
            if (inner_ == false)
            {
                inner_ = transform.FindChild(innerCircle).gameObject;
            }
            return inner_;
        }
    }

    public bool isSelect
    {
        get { return isSelect_; }
        set
        {
            isSelect_ = value;
            selector.gameObject.SetActive(isSelect_);
        }
    }

    public bool isActive
    {
        get { return isActive_; }
        set
        {
			isActive_ = value;
			// Only the UIButton component is toggled, so an inactive slot stays visible but does
			// not respond to clicks.
			button.enabled = value;
        }
    }

    void Start()
    {
        isSelect = isSelect_;
        isActive = isActive_;
    }
}
