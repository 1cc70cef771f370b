/*
 * Shows a layer's footage as a Unity sprite. It loads the sprite from Resources using the
 * animation's image folder plus the layer's source name, and swaps in an additive particle
 * material when the layer blends by ADD. It then scales the plane so the sprite covers the layer's
 * width and height.
 */
using UnityEngine;

public class AESpriteFootage : AEFootage
{

    public AESpriteFootage()
    {
    }

    public override void SetMaterial()
    {
        string path = _anim.imagesFolder + _layer.sourceNoExt;
        Sprite texture = Resources.Load<Sprite>(path);

        if(texture != null)
        {
            switch(blending)	
            {
                case AELayerBlendingType.ADD:
                    plane.GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Particles/Additive"));
                    break;
            }

            plane.GetComponent<SpriteRenderer>().sprite = texture;
            // The scale maps the sprite's world bounds onto the layer size; for example, a
            // 200-wide layer over a sprite 2 units wide gives w = 100.
            w = _layer.width /texture.bounds.size.x;
            h = _layer.height /texture.bounds.size.y;
            plane.localScale = new Vector3(w, h, 1f);
        } else {
            Debug.LogWarning("Affter Effect: Texture " + path + " not found");
        }
    }

    public override Color color {
        get {
            return plane.GetComponent<SpriteRenderer>().color;
        }
        set {
            plane.GetComponent<SpriteRenderer>().color = value;
        }
    }
}
