/*
 * Start clones this sprite's game object into a diagonal row of tilesX tiles, then parents the
 * clones under the original. The copies keep no tiling script, so they do not tile again.
 */
using UnityEngine;
using System.Collections;

namespace LanvoRix {

public class BeachTiler : MonoBehaviour
{

    public bool reverseX;
    public bool reverseY;
    public int tilesX=1;
    public bool doNotCopyScripts=true;

    void Start()
    {
        // A count below 1 throws before anything is cloned.
        if (tilesX<1)
            throw new System.ArgumentException("Number of tiles must be at least 1", (tilesX>=1 ? "tilesY" : "tilesX"));

        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr == null)
            throw new System.InvalidOperationException("Can't tile this game object because it has no SpriteRenderer.");

        Sprite s = sr.sprite;
        if (s==null)
            throw new System.InvalidOperationException("Can't tile this game object because its SpriteRenderer has no sprite.");


        GameObject go=gameObject;
        string name=go.name;
        // This script's position among the components lets the clone's copy of it be removed.
        int pos=System.Array.IndexOf(GetComponents<Component>(), this);

        System.Collections.ArrayList tiles=new System.Collections.ArrayList();

        Vector3 pivot=go.transform.position;

        float stepX=580.0f;
        if (reverseX)
            stepX=-stepX;

        // x = 0 is the original; tilesX = 3 adds clones offset by (580, -290) and (1160, -580).
        for (int x=0; x<tilesX; x++)
            // We've got one already for (0,0)
            if (x!=0){
                GameObject tile=GameObject.Instantiate(go, new Vector3(pivot.x+stepX*x, pivot.y-290*x, pivot.z), Quaternion.identity);

                if (doNotCopyScripts) {
                    // Remove all scripts on copies
                    MonoBehaviour[] mbs=tile.GetComponents<MonoBehaviour>();
                    foreach (MonoBehaviour mb in mbs)
                        Destroy(mb);
                } else {
                    Component[] cs=tile.GetComponents<Component>();
                    Destroy(cs[pos]);
                }

                tile.name=name+" ("+x+")";
                tiles.Add(tile);
            }

        // Parenting waits until after the loop, since cloning a parent also clones its children.
        foreach (GameObject o in tiles)
            o.transform.parent=go.transform;
    }

}

}
