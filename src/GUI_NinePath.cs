/*
 * Resizes a grid of textured sprite pieces, arranged in rows, to a target width and height, then
 * places the pieces around the parent's position. A width or height set on the component passes
 * down through PanelLineArray to every PanelLine and then to every PanelObject. Static pieces and
 * rows keep their size. Stretching ones share whatever space is left by their percentage and
 * rescale their pixel dimensions to match. defaultResize measures each piece from its texture and
 * converts pixels to world units through the camera. Start runs defaultResize and then
 * resizeOnDefault, and the linking settings move the transform so that one edge stays in place
 * while the size changes.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public abstract class GUI_NinePath : MonoBehaviour
{
    /// <summary>
    /// With LEFT the transform moves by half the width change along its local x. When that axis
    /// matches world x, the left edge stays put: growing by 4 moves the center by 2.
    /// </summary>
    public enum WidthLinkingSides {NONE, LEFT, RIGHT};
    /// <summary>
    /// Rows are laid out from center.z + height/2 downward in z. TOP moves the transform by
    /// -delta/2 in z, so the top edge holds, and BOTTOM moves it by +delta/2.
    /// </summary>
    public enum HeightLinkingSides {NONE, TOP, BOTTOM};
    
    [Serializable]
    public class PanelObject
    {
        /// <summary>
        /// The object whose Sprite component gets resized and whose renderer material gets its
        /// texture swapped.
        /// </summary>
        public GameObject panelObject;
        public Texture defaultTexture;
        /// <summary>
        /// Shown for TextureType.Active, which the button subclass uses while it is pressed.
        /// </summary>
        public Texture altTexture;
        // for button states
        public Texture disabledTexture;

        /// <summary>
        /// Looks the component up again on every access. It is null when the object or the
        /// component is missing, so every size member below falls back when it is null.
        /// </summary>
        public Sprite sprite
        {
            get
            {
                if (panelObject != null && panelObject.GetComponent<Sprite>() != null)
                {
                    return panelObject.GetComponent<Sprite>();
                }
                else
                {
                    return null;
                }
            }
        }

        public enum TextureType { Default, Active, Disabled };
        /// <summary>
        /// Assigning through renderer.material changes this renderer's own material instance. Any
        /// type other than Active or Disabled falls to the default texture.
        /// </summary>
        public void setTexture(TextureType type) 
        {
            switch (type)
            {
                case TextureType.Active:
                    panelObject.renderer.material.SetTexture("_MainTex",altTexture);
                    break;
                case TextureType.Disabled:
                    panelObject.renderer.material.SetTexture("_MainTex",disabledTexture);
                    break;
                default:
                    panelObject.renderer.material.SetTexture("_MainTex",defaultTexture);
                    break;
            }
        }

        /// <summary>
        /// Reads 0 without a sprite. The setter treats 0 as "no change", so a piece can never be
        /// set to zero width this way.
        /// </summary>
        public float width
        {
            get
            {
                if (sprite)
                {
                    return sprite.width;
                }
                return 0;
            }
            set
            {
                if (value == 0)
                {
                    return;
                }
                if (sprite)
                    sprite.width = value;
            }
        }
        public float height
        {
            get
            {
                if (sprite)
                {
                    return sprite.height;
                }
                return 0;
            }
            set
            {
                if (value == 0)
                {
                    return;
                }
                if (sprite)
                    sprite.height = value;
            }
        }
        /// <summary>
        /// The size in texture pixels of the region the sprite shows, or null when there is no
        /// sprite.
        /// </summary>
        public Vector2? dimension
        {
            get
            {
                if (sprite)
                {
                    return sprite.pixelDimensions;
                }
                return null;
            }
            set
            {
                if (sprite)
                {
                    sprite.SetPixelDimensions(value.Value);
                }
                sprite.UpdateUVs();
            }
        }
        /// <summary>
        /// When true, the piece keeps its width on a line resize. When false, it takes widthPrecent
        /// of the width left over after the static pieces.
        /// </summary>
        public bool widthStaticPart = true;
        /// <summary>
        /// A fraction of the free width, not of the whole line. Two stretch pieces at 0.5 each
        /// split the free width evenly.
        /// </summary>
        public float widthPrecent = 0.5f;
    }

    [Serializable]
    public class PanelLine
    {
        /// <summary>
        /// One row, placed left to right along +x by setPosition.
        /// </summary>
        public PanelObject[] panelObjects;

        /// <summary>
        /// Applies to the whole row. A static row keeps its height; otherwise every piece gets
        /// heightPrecent of the free height passed in by PanelLineArray.
        /// </summary>
        public bool heightStaticPart = true;
        public float heightPrecent = 0.5f;

        public float width
        {
            get
            {
                float result = 0;
                foreach(PanelObject panelObj in panelObjects)
                {
                    result += panelObj.width;
                }
                return result;
            }
            // Example: a value of 100 with static pieces of 10 and 10 leaves 80 free, so a stretch
            // piece at 0.5 becomes 40 wide.
            set
            {
                float freeWidth = value;
                foreach(PanelObject panelObj in panelObjects)
                {
                    if (panelObj.widthStaticPart)
                    {
                        freeWidth -= panelObj.width;
                    }
                }

                foreach(PanelObject panelObj in panelObjects)
                {
                    if (!panelObj.widthStaticPart)
                    {
                        float oldWidth = panelObj.width;
                        float newWidth = freeWidth * panelObj.widthPrecent;
                        Vector2? dim = panelObj.dimension;
                        if (!dim.HasValue)
                        {
                            continue;
                        }
                        // A share of zero is skipped, which leaves the piece at its old size.
                        if (newWidth == 0)
                        {
                            continue;
                        }
                        // Scales the pixel width by newWidth/oldWidth, so pixels per world unit
                        // stay the same. A piece 20 wide showing 64 pixels becomes 40 wide showing
                        // 128.
                        Vector2 newDim = new Vector2(newWidth*dim.Value.x/oldWidth, dim.Value.y);
                        panelObj.width = newWidth;
                        panelObj.dimension = newDim;
                    }
                }
            }
        }
        /// <summary>
        /// Takes the row height from the first piece only, so every piece in a row is expected to
        /// share one height. An empty row reads 0.
        /// </summary>
        public float height
        {
            get
            {
                if (panelObjects.Length > 0)
                {
                    return panelObjects[0].height;
                }
                else
                {
                    return 0;
                }
            }
            // The value is the free height. Example: 60 free with heightPrecent 0.5 gives each
            // piece in the row a height of 30, and the pixel height is scaled the same way as
            // widths are.
            set
            {
                if (!heightStaticPart)
                foreach(PanelObject panelObj in panelObjects)
                {
                    float oldHeight = panelObj.height;
                    float newHeight = value*heightPrecent;
                    Vector2? dim = panelObj.dimension;
                    if (!dim.HasValue)
                    {
                        continue;
                    }
                    if (newHeight == 0)
                    {
                        continue;
                    }
                    Vector2 newDim = new Vector2(dim.Value.x,newHeight*dim.Value.y/oldHeight);
                    panelObj.height = newHeight;
                    panelObj.dimension = newDim;
                }
            }
        }
    }

    /// <summary>
    /// Rows from top to bottom. parent, when set, gets the pieces re-laid out around its position
    /// after every resize.
    /// </summary>
    [Serializable]
    public class PanelLineArray
    {
        public PanelLine[] lines;

        public GameObject parent;

        /// <summary>
        /// Reads the width of the first row only; rows are expected to be equally wide.
        /// </summary>
        public float width
        {
            get
            {
                if (lines.Length > 0)
                {
                    return lines[0].width;
                }
                else
                {
                    return 0;
                }
            }
            // Each row receives the full width and splits it among its own pieces on its own.
            set
            {
                foreach(PanelLine line in lines)
                {
                    line.width = value;
                }
                if (parent != null)
                {
                    setPosition(parent.transform.position);
                }
            }
        }
        public float height
        {
            get
            {
                float result = 0;
                foreach (PanelLine line in lines)
                {
                    result += line.height;
                }
                return result;
            }
            // Example: a total of 100 with static top and bottom rows of 20 each leaves 60, and
            // every stretch row is then given 60.
            set
            {
                float freeHeight = value;
                foreach(PanelLine line in lines)
                {
                    if (line.heightStaticPart)
                    {
                        freeHeight -= line.height;
                    }
                }

                foreach(PanelLine line in lines)
                {
                    if (!line.heightStaticPart)
                    {
                        line.height = freeHeight;
                    }
                }

                if (parent != null)
                {
                    setPosition(parent.transform.position);
                }
            }
        }

        /// <summary>
        /// Within a row, each piece's center is centerPos.x - offset + w/2, starting from offset =
        /// width/2. For pieces 2, 6 and 2 in a width of 10, the centers land at -4, 0 and 4. The y
        /// position is left as it was.
        /// </summary>
        public void setPosition(Vector3 centerPos)
        {
            float xChange = height/2;
            float zChange = 0;
            foreach(PanelLine line in lines)
            {
                float positionOffset = width/2;
                foreach(PanelObject panelObj in line.panelObjects)
                {
                    panelObj.panelObject.transform.position = new Vector3(centerPos.x - positionOffset + panelObj.width/2,
                                                                          panelObj.panelObject.transform.position.y,
                                                                          centerPos.z + xChange - panelObj.height/2);
                    positionOffset -= panelObj.width;
                    // After the row, the next row starts lower by the height of this row's last
                    // piece.
                    zChange = panelObj.height;
                }
                xChange -= zChange;
            }
        }

        public void changeAllObjTexture(PanelObject.TextureType type)
        {
            foreach(PanelLine l in lines)
            {
                foreach(PanelObject p in l.panelObjects)
                {
                    p.setTexture(type);
                }
            }
        }
    }


    public PanelLineArray panel;
    
    /// <summary>
    /// Used to turn texture pixels into world units. When it is null, defaultResize fills it
    /// through updateCurrentCam.
    /// </summary>
    public Camera cam;
    
    /// <summary>
    /// The target that resizeOnDefault applies. setDefault stores the current size here.
    /// </summary>
    public float defaultWidth;
    public float width
    {
        get
        {
            return panel.width;
        }
        // The delta comes from the width actually reached rather than from value, because static
        // pieces and skipped zero-size pieces can keep the panel from hitting the requested size.
        set
        {
            float d = panel.width;
            panel.width = value;
            float delta = panel.width - d;
            if (widthLinking == WidthLinkingSides.LEFT)
            {
                transform.Translate(delta/2, 0,0);
            }
            if (widthLinking == WidthLinkingSides.RIGHT)
            {
                transform.Translate(delta/2*-1, 0,0);
            }
        }
    }
    
    public float defaultHeight;
    public float height
    {
        get
        {
            return panel.height;
        }
        set
        {
            float d = panel.height;
            panel.height = value;
            float delta = panel.height - d;
            if (heightLinking == HeightLinkingSides.TOP)
            {
                transform.Translate(0,0 ,delta/2*-1);
            }
            if (heightLinking == HeightLinkingSides.BOTTOM)
            {
                transform.Translate(0,0,delta/2);
            }
        }
    }
    
    public WidthLinkingSides widthLinking;
    public HeightLinkingSides heightLinking;

    public bool updateOnStart = true;

    /// <summary>
    /// defaultResize first resets every piece to its natural texture size, then resizeOnDefault
    /// stretches it to the stored defaults. Reversing the two would wipe out the default size.
    /// </summary>
    protected virtual void Start()
    {
        if (updateOnStart)
        {
            defaultResize();
            resizeOnDefault();
        }
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    protected virtual void Update()
    {
        
    }

    protected void resizeOnDefault()
    {
        width = defaultWidth;
        height = defaultHeight;
    }

    public virtual void defaultResize()
    {
        Texture tx = null;
        bool firstLine = true;
        if (cam== null)
        {
            updateCurrentCam();
        }
        // World units per texture pixel: the camera's orthographic height divided by a fixed
        // constant. An orthographicSize of 5 gives 10/1564, about 0.0064.
        float texelMapping = cam.orthographicSize*2/1564;
        float newWidth = 0;
        float newHeight = 0;

        float width = 0, height = 0;

        foreach(PanelLine line in panel.lines)
        {
            foreach(PanelObject panelObj in line.panelObjects)
            {
                Sprite s = panelObj.panelObject.GetComponent<Sprite>();
                
                // Each piece shows its texture minus a margin: 3 pixels off the width and 2 off
                // the height, starting at pixel (2,-2). A 64x64 texture gives a 61x62 region.
                tx = panelObj.panelObject.renderer.sharedMaterial.GetTexture("_MainTex");
                width = (tx.width - 3);
                height = (tx.height - 2);
                s.SetLowerLeftPixel(2, -2);
                s.SetPixelDimensions((int)width,(int)height);
                s.width = width*texelMapping;
                s.height = height*texelMapping;
                // Only the first row adds to the total width. Every row adds to the total height,
                // using the height of its last piece.
                if (firstLine)
                {
                    newWidth += width*texelMapping;
                }
            }
            newHeight+= height*texelMapping;
            if (firstLine)
            {
                firstLine = false;
            }
        }
        // this. is needed because the locals shadow the properties. Going through the setters runs
        // the line layout and the edge linking.
        this.width = newWidth;
        this.height = newHeight;
    }

    public virtual void setDefault()
    {
        defaultWidth = width;
        defaultHeight = height;
    }

    /// <summary>
    /// Prefers the object tagged GUICamera and falls back to the main camera.
    /// </summary>
    public void updateCurrentCam()
    {
        GameObject currGUICamObj = GameObject.FindGameObjectWithTag("GUICamera");
        if (currGUICamObj != null)
        {
            cam = currGUICamObj.camera;
        }
        else
        {
            cam = Camera.mainCamera;
        }
    }
}
