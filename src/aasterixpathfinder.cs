/*
 * Finds a path on a field grid by a breadth-first flood over the eight neighbouring cells,
 * queueing each reachable Empty cell once and linking it to the cell it was reached from. Each
 * FindPath call resets the reused AField and queue, so searches do not share marks; the overload
 * taking a grid rebuilds the AField first. The result is a stack whose top is the start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class AAsterixPathFinder : IPathFinder
{
	private AField _aField;
	private Queue<Cell> _scanQueue = new Queue<Cell> ();

	public AAsterixPathFinder (FieldItems[][] field)
	{
		_aField = new AField (field);
	}

	public Stack<FieldPos> FindPath (FieldPos from, FieldPos to, FieldItems[][] field)
	{
		_aField = new AField (field);
		return FindPath (from, to);
	}

	public Stack<FieldPos> FindPath (FieldPos from, FieldPos to)
	{
		var aField = _aField;
		aField.InitField ();

		var path = new Stack<FieldPos> ();
		// Both ends must be in bounds and Empty; otherwise an empty stack is returned, which is
		// also the result when the target is unreachable.
		if (!CanScan (from) || !CanScan (to)) {
			return path;
		}

		var fromCell = aField.cells [from.r] [from.c];
		var toCell = aField.cells [to.r] [to.c];

		_scanQueue.Clear ();
		_scanQueue.Enqueue (fromCell);
		// Cells are marked Searching when queued, so CanScan rejects them afterwards and each cell
		// keeps the first prev link it got.
		fromCell.itemType = FieldItems.Searching;

		while (_scanQueue.Count != 0) {
			var currentCell = _scanQueue.Dequeue ();

			if (currentCell == toCell) {
				path = GetPathFrom (currentCell);
				break;
			}

			var current = currentCell.pos;

			var left = current;
			left.c -= 1;

			var right = current;
			right.c += 1;

			var up = current;
			up.r += 1;

			var down = current;
			down.r -= 1;

			var rightUp = current;
			rightUp.c += 1;
			rightUp.r += 1;

			var leftUp = current;
			leftUp.c -= 1;
			leftUp.r += 1;

			var rightDown = current;
			rightDown.c += 1;
			rightDown.r -= 1;

			var leftDown = current;
			leftDown.c -= 1;
			leftDown.r -= 1;

			var ar = new FieldPos[] {
				left,
				right,
				up,
				down,
				rightUp,
				leftUp,
				rightDown,
				leftDown
			};
			foreach (var p in ar) {
				if (CanScan (p)) {
					var cell = _aField.cells [p.r] [p.c];
					_scanQueue.Enqueue (cell);
					cell.prev = currentCell;
					cell.itemType = FieldItems.Searching;
				}
			}
		}
		return path;
	}

	public void PrintPath (Stack<FieldPos> path)
	{
		var fpos = path.ToArray ();
		foreach (var pathPos in fpos) {
			_aField.cells [pathPos.r] [pathPos.c].itemType = FieldItems.Path;
		}
		for (int r = 0; r < _aField._rows; r++) {
			for (int c = 0; c < _aField._columns; c++) {
				var cell = _aField.cells [r] [c];
				if (cell.itemType == FieldItems.Path) {
					Console.Write ("*");
					continue;
				}
				if (cell.itemType == FieldItems.Border) {
					Console.Write ("+");
					continue;
				}
				if (cell.itemType == FieldItems.Empty || cell.itemType == FieldItems.Searching) {
					Console.Write (" ");
					continue;
				}
				Console.Write (".");
			}
			Console.WriteLine ();
		}
	}

	private Stack<FieldPos> GetPathFrom (Cell cell)
	{
		var path = new Stack<FieldPos> ();
		path.Push (cell.pos);
		// Pushes the target first and walks prev links back to the start, whose prev InitField
		// cleared, so popping yields start to target; from equal to to gives one entry.
		while ((cell = cell.prev) != null) {
			path.Push (cell.pos);
		}
		return path;	
	}

	private bool CanScan (FieldPos pos)
	{
		if (pos.c < 0 ||
		    pos.c >= _aField._columns ||
		    pos.r < 0 ||
		    pos.r >= _aField._rows ||
		    _aField.cells [pos.r] [pos.c].itemType != FieldItems.Empty) {
			return false;
		}
		return true;
	}
}
