/*
 * Lays out an equipment's research tree from a markup hierarchy of Researchable transforms under
 * its ResearchTree15 component. It uses a fixed pool of node widgets created in Awake and a batch
 * line renderer for the connections. SetEquipment hides the pool, then places one widget per
 * markup node in depth-first order. It then draws a second pass of lines for auxiliary unlocks,
 * which needs every widget already placed so it can find them.
 */
using UnityEngine;

internal class UpgradeTreeWidget : MonoBehaviour
{
	public GameObject m_nodeWidget;

	private ResearchTree15 m_researchTree;

	/// <summary>
	/// Pool size caps a tree at 32 nodes; CreateNode takes the next slot per node without a limit
	/// check.
	/// </summary>
	private UpgradeTreeNodeWidget[] m_iconPool = new UpgradeTreeNodeWidget[32];

	/// <summary>
	/// Count of pool slots placed for the current tree, in order; slots past it are hidden and
	/// ignored.
	/// </summary>
	private int m_numUsedIcons;

	private BatchLineRenderer m_lineRenderer;

	private void Awake()
	{
		for (int i = 0; i < this.m_iconPool.Length; i++)
		{
			GameObject gameObject = GameObjectUtils.InstanitateUnderParent(base.transform, this.m_nodeWidget);
			this.m_iconPool[i] = gameObject.GetComponent<UpgradeTreeNodeWidget>();
		}
		this.m_lineRenderer = base.gameObject.GetComponentInChildren<BatchLineRenderer>();
	}

	public void SetEquipment(Equipment equip)
	{
		this.m_numUsedIcons = 0;
		for (int i = 0; i < this.m_iconPool.Length; i++)
		{
			this.m_iconPool[i].gameObject.SetActiveRecursively(false);
		}
		// Without a research tree the pool stays hidden and the lines from the previous equipment
		// are left as they were.
		this.m_researchTree = equip.GetComponentInChildren<ResearchTree15>();
		if (this.m_researchTree == null)
		{
			Debug.LogWarning("no upgrade tree for " + equip.name, equip);
			return;
		}
		if (this.m_lineRenderer)
		{
			this.m_lineRenderer.Clear();
		}
		foreach (Transform current in this.m_researchTree.transform)
		{
			// Node positions are offsets from the tree root's world position, so the markup can
			// sit anywhere in the scene.
			this.CreateNode(current, this.m_researchTree.transform.position);
		}
		// Runs only after every node exists, because auxiliary lines look targets up among the
		// placed widgets.
		foreach (Transform current2 in this.m_researchTree.transform)
		{
			this.CreateAuxiliaryLines(current2, this.m_researchTree.transform.position);
		}
	}

	/// <summary>
	/// Places a widget for this node, then recurses into each child before drawing the
	/// parent-to-child lines. It returns the widget's transform so the caller can link to it.
	/// </summary>
	private Transform CreateNode(Transform parentNode, Vector3 treeMarkupOffset)
	{
		Researchable component = parentNode.GetComponent<Researchable>();
		this.m_iconPool[this.m_numUsedIcons].gameObject.SetActiveRecursively(true);
		this.m_iconPool[this.m_numUsedIcons].transform.localPosition = parentNode.position - treeMarkupOffset;
		this.m_iconPool[this.m_numUsedIcons].Init(component);
		Transform transform = this.m_iconPool[this.m_numUsedIcons].transform;
		this.m_numUsedIcons++;
		foreach (Transform child in parentNode)
		{
			Transform childNode = this.CreateNode(child, treeMarkupOffset);
			Researchable childResearchable = child.GetComponent<Researchable>();
			if (childResearchable == null || childResearchable.m_itemToResearch != null)
			{
				// Lines start only from parents that have an item, since grouping nodes are
				// hidden.
				if (component.m_itemToResearch != null && this.m_lineRenderer)
				{
					this.m_lineRenderer.AddLine(parentNode.position - treeMarkupOffset, childNode.transform.localPosition);
				}
			}
			else
			{
				// The child is a hidden grouping node, so lines run from this parent straight to
				// each grandchild's markup position.
				foreach (Transform grandChild in child)
				{
					if (this.m_lineRenderer)
					{
						this.m_lineRenderer.AddLine(parentNode.position - treeMarkupOffset, grandChild.position - treeMarkupOffset);
					}
				}
			}
		}
		return transform;
	}

	/// <summary>
	/// For each auxiliary unlock, searches the placed widgets by Researchable reference and draws a
	/// line to the match. For a grouping target it draws lines to each of that target's children.
	/// It then recurses through the whole subtree.
	/// </summary>
	private void CreateAuxiliaryLines(Transform parentNode, Vector3 treeMarkupOffset)
	{
		Researchable component = parentNode.GetComponent<Researchable>();
		Researchable[] auxiliaryUnlocks = component.m_auxiliaryUnlocks;
		for (int i = 0; i < auxiliaryUnlocks.Length; i++)
		{
			Researchable researchable = auxiliaryUnlocks[i];
			for (int j = 0; j < this.m_numUsedIcons; j++)
			{
				if (this.m_iconPool[j].m_reserachable == researchable)
				{
					if (researchable.m_itemToResearch != null)
					{
						if (this.m_lineRenderer)
						{
							this.m_lineRenderer.AddLine(parentNode.position - treeMarkupOffset, this.m_iconPool[j].transform.localPosition);
						}
					}
					else
					{
						foreach (Transform transform in researchable.transform)
						{
							if (this.m_lineRenderer)
							{
								this.m_lineRenderer.AddLine(parentNode.position - treeMarkupOffset, transform.position - treeMarkupOffset);
							}
						}
					}
				}
			}
		}
		foreach (Transform child in parentNode)
		{
			this.CreateAuxiliaryLines(child, treeMarkupOffset);
		}
	}
}
