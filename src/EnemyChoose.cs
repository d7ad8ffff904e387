/*
 * Passes a mouse click on this object to AtlasPanel.ChooseEnemy with the index it was given; both
 * setters must be called before a click.
 */
using UnityEngine;

public class EnemyChoose : MonoBehaviour
{
    private AtlasPanel atlasPanel;
    public AtlasPanel AtlasPanel
    {
        set { atlasPanel = value; }
    }

    private int index;
    public int Index
    {
        set { index = value; }
    }

    private void OnMouseDown()
    {
        Debug.Log(index);
        atlasPanel.ChooseEnemy(index);
    }
}
