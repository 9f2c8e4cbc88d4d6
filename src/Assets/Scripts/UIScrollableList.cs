/*
 * Lays out the children as a column of cells, each m_cellHeight below the one before and all
 * raised by a drag offset. Only the children inside the visible window stay active. This runs in
 * edit mode as well as in play. OnDrag builds up the offset and Update applies it every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIScrollableList : MonoBehaviour
{
	public float	m_cellHeight = 50.0f;
	public float	m_cellWidth = 400.0f;
	public int		m_numCellsOnScreen = 5;

	float			m_offset;
	Transform		mTrans;

	void Awake() { mTrans = transform; }

	void Update()
	{
        Reposition();
	}

	public void ResetOffset()
	{
		m_offset = 0f;
	}

	void Reposition()
	{
		float minY = - m_cellHeight * m_numCellsOnScreen;
		float maxY = m_cellHeight; ;

        var cc = transform.childCount;
        for (var i = 0; i < cc; i++)
        {
            var child = transform.GetChild(i);

            var pos = child.localPosition;
            // Child i sits at offset minus i cell heights; with 50-high cells and an offset of
            // 100, child 3 sits at -50.
            pos.y = m_offset + m_cellHeight * -i;
			child.localPosition = pos;
            child.localScale = Vector3.one;

			// The window lies strictly between one cell above the origin and m_numCellsOnScreen
			// cells below it. With the defaults that is (-250, 50), so at offset 0 children 0 to 4
			// are active.
			bool needsToBeActive = (pos.y > minY && pos.y < maxY);
			if (needsToBeActive != child.gameObject.active)
				child.gameObject.SetActiveRecursively(needsToBeActive);
        }
	}

	public void OnDrag(Vector2 delta)
	{
		m_offset += delta.y;
		// The upper limit is the height of the cells past the window; 8 children with 5 shown
		// gives 150. When there are fewer children than the window holds, the limit is 0.
		m_offset = Mathf.Clamp( m_offset, 0, Mathf.Max( m_cellHeight * ( mTrans.childCount - m_numCellsOnScreen ), 0 ) );
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		Vector3 tl = new Vector3( - m_cellWidth * 0.5f, m_cellHeight * 0.5f, 0);
		Vector3 tr = new Vector3(m_cellWidth * 0.5f, m_cellHeight * 0.5f, 0);
		Vector3 bl = new Vector3(-m_cellWidth * 0.5f, -m_cellHeight * (m_numCellsOnScreen - 0.5f), 0);
		Vector3 br = new Vector3(m_cellWidth * 0.5f, -m_cellHeight * (m_numCellsOnScreen - 0.5f), 0);

		tl = transform.TransformPoint(tl);
		tr = transform.TransformPoint(tr);
		bl = transform.TransformPoint(bl);
		br = transform.TransformPoint(br);

		Gizmos.DrawLine(tl, tr);
		Gizmos.DrawLine(bl, br);
		Gizmos.DrawLine(tl, bl);
		Gizmos.DrawLine(tr, br);
	}
}
