/*
 * Places every child of iconParent on a grid of iconSize cells, column cells wide, centred on the
 * parent's local origin and filled left to right, then top to bottom. Exec runs on Start and from
 * the Execute context menu, and in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AreaSelectIconLayout : MonoBehaviour {

    [SerializeField]
    private Transform iconParent;

    [SerializeField]
    private Vector2 iconSize = new Vector2(260,160);

    [SerializeField]
    private int column = 5;

	void Start () {
        Exec();
	}

    void Update() {

    }

    [ContextMenu("Execute")]
    public void Exec() {

        if( iconParent == null ) return;
        if( iconParent.childCount == 0 ) return;
        if( this.column <= 0 ) return;

        float rowf = (float)iconParent.childCount / (float)column;
        // Row count is children divided by columns, rounded up: 7 children in 5 columns gives 1.4,
        // so 1 + 1 = 2 rows.
        int row = Mathf.FloorToInt(rowf) + (rowf % 1f == 0 ? 0 : 1);

        float defX = 0;
        if (column > 1) {
            // Centres the grid: 5 columns of width 260 start at 4 * -0.5 * 260 = -520, so the
            // centres run from -520 to 520.
            defX = (column - 1) * -.5f * iconSize.x;
        }
        float defY = 0;
        if( row > 1 ) {
            defY = (row - 1) * .5f * iconSize.y;
        }
        var pos = new Vector2(defX, defY);

        int i = 0;
        foreach(Transform trans in iconParent ) {

            trans.localPosition = pos;

            pos.x += iconSize.x;
            i++;
            // After every column-th child, x returns to the left edge and y drops by one row.
            if (i%column == 0) {
                pos.x = defX;
                pos.y -= iconSize.y;
            }
        }

    }
}
