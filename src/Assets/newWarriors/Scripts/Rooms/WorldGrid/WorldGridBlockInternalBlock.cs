/*
 * Marks one cell of a room layout being edited, records its roles (exit, collision, civilian spawn
 * point) and draws them as scene gizmos. ToggleBlockType and SetBlockType keep a WorldGridExitSpec
 * component present exactly while the cell is an exit. SetType does not, so code that sets EXIT
 * through it adds that component itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldGridBlockInternalBlock : MonoBehaviour 
{
	public enum BlockType
	{
		NONE,
		EXIT,
		COLLISION,
		CIVILIAN_SPAWN_POINT
	}
	
	/// <summary>
	/// Used as a set: every add checks Contains first, so a type appears at most once, and an empty
	/// list means a plain cell.
	/// </summary>
	public List<BlockType> m_types = new List<BlockType>(4);
	
	public void SetType(BlockType type)
	{
		if(!m_types.Contains(type)) {
			m_types.Add(type);
		}
	}
	
	public void SetBlockType(BlockType type, bool toggle)
	{
		if(m_types.Contains(type) != toggle) {
			ToggleBlockType(type);
		}
	}
	
	public void ToggleBlockType(BlockType type)
	{
		if(!m_types.Contains(type)) {
			m_types.Add(type);
			
			if(type == BlockType.EXIT) {
				gameObject.AddComponent<WorldGridExitSpec>();
			}
		}
		else {
			m_types.Remove(type);
			
			if(type == BlockType.EXIT) {
				WorldGridExitSpec spec = gameObject.GetComponent<WorldGridExitSpec>();
				if(spec != null) {
					DestroyImmediate(spec);
				}
			}
		}
	}
	
	public bool IsExit()
	{
		return m_types.Contains(BlockType.EXIT);
	}
	
	public bool IsCollision()
	{
		return m_types.Contains(BlockType.COLLISION);
	}
	
	public bool IsCivilianSpawnPoint()
	{
		return m_types.Contains(BlockType.CIVILIAN_SPAWN_POINT);
	}
		
	public Coords GetCoords()
	{
		// Truncation drops the half-cell centring offset, so a child at local x = 3.5 * BLOCK_SIZE
		// maps back to column 3.
		return new Coords((int)(transform.localPosition.x/WorldGrid.BLOCK_SIZE), (int)(transform.localPosition.z/WorldGrid.BLOCK_SIZE));
	}
	
	void OnDrawGizmos()
	{
		Vector3 blockBounds = new Vector3(WorldGrid.BLOCK_SIZE, 0, WorldGrid.BLOCK_SIZE);
		
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(transform.position, blockBounds);
		
		if(m_types.Contains(BlockType.EXIT)) {
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position, 1);
		
			WorldGridExitSpec exitSpec = gameObject.GetComponent<WorldGridExitSpec>();
			
			if(exitSpec != null && exitSpec.m_width != 1) {
			
				// Needs the parent spec to list this cell as an exit; otherwise GetExitDirection
				// logs an error and the box is drawn as if facing NORTH.
				WorldGridBlockSpec worldGridSpec = transform.parent.GetComponent<WorldGridBlockSpec>();
				Coords.Direction dir = worldGridSpec.GetExitDirection(GetCoords());
				
	
				Vector3 boundsOffset = Vector3.right;
				Vector3 dforwardBit = Vector3.forward;
				
				if(dir == Coords.Direction.EAST || dir == Coords.Direction.WEST) {
					boundsOffset = Vector3.forward;
					dforwardBit = Vector3.right;
				}
			
				// The box spans the exit's width across its facing and one block along it. For
				// example, width 3 facing NORTH centres one block along +x from this cell, with
				// size 3B+0.4 by B+0.4.
				Vector3 end = transform.position + boundsOffset * WorldGrid.BLOCK_SIZE * (exitSpec.m_width-1);
				Vector3 mid = (transform.position + end)*0.5f;
				Vector3 wb = dforwardBit*WorldGrid.BLOCK_SIZE;
				wb += boundsOffset * WorldGrid.BLOCK_SIZE * exitSpec.m_width;
				wb.x += 0.4f;
				wb.z += 0.4f;
				
				Gizmos.DrawWireCube(mid, wb);
			}					
		}
		if(m_types.Contains(BlockType.CIVILIAN_SPAWN_POINT)) {
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, 0.5f);
		}
		if(m_types.Contains(BlockType.COLLISION)) {
			Gizmos.color = new Color(0,0,0,0.6f);
			Gizmos.DrawCube(transform.position, blockBounds*0.95f);
		}		
		if(m_types.Count == 0) {
			Gizmos.color = new Color(0,0,1,0.1f);
			Gizmos.DrawCube(transform.position, blockBounds*0.8f);
		}
	}
}
