/*
 * Searches paths on an int grid indexed [row, column], with Pair X as the row and Y as the column.
 * BFS does a four-direction breadth-first search from one cell to one target over cells equal to
 * 0, and returns the cells from start to target. FindIt runs a weighted search in eight
 * directions, frontier by frontier, toward whichever of several targets it reaches first, counting
 * a cell as passable when its value is in an allowed list. Its cost matrix, flags and chosen
 * target live in static fields that FindIt resets on each call, so only one search may run at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FindPath {

	#region Bfs
	public static List<Pair> BFS(Pair startPosition, Pair targetPosition, int[,] map) {
		return BFS(startPosition.X, startPosition.Y, targetPosition.X, targetPosition.Y, map);
	}

	public static List<Pair> BFS(int x1, int y1, int x2, int y2, int[,] map) {
		List<Pair> path = new List<Pair>();

		int h = map.GetLength(0);
		int w = map.GetLength(1);

		bool[,] field = new bool[h, w];  // поле
		for (int i = 0; i < h; ++i)
			for (int j = 0; j < w; ++j) {
				// A cell is open when its value is 0. It flips to false once queued, so it is
				// enqueued at most once.
				field[i, j] = (map[i, j] == 0) ? true : false;
			}

		Pair[,] prev = new Pair[h, w]; // здесь будет хранится предыдущая координта
		Pair cur, next;
		Queue<Pair> queue = new Queue<Pair>();
		queue.Enqueue(new Pair(x1, y1));
		field[x1, y1] = true;
		while (queue.Count > 0) { // извлечение элемента
			cur = queue.Dequeue();
			for (int d = -1; d < 2; d += 2) {
			
				for (int c = 0; c < 2; c++) {
					// c picks the axis and d the sign, giving the four orthogonal neighbours. From
					// (2,3) these are (1,3), (2,2), (3,3) and (2,4).
					next = new Pair(cur.X + d * (1 - c), cur.Y + d * c);
					if (next.X < h && next.X >= 0 && next.Y < w && next.Y >= 0 && field[next.X, next.Y]) {
						// The target is matched only when it is seen as an open neighbour, so it
						// must itself be an open cell.
						if ((next.X == x2) && (next.Y == y2)) {// для обнаружения ячейки назначения
							path.Add(new Pair(x2, y2));
							path.Add(cur);
							
							if (!(cur.X == x1 && cur.Y == y1)) {
								Pair prevTmp = prev[cur.X, cur.Y];
								// Follows prev links back to the start. The list is built
								// target-first and reversed below.
								while (!(prevTmp.X == x1 && prevTmp.Y == y1)) {
									path.Add(prevTmp);

									prevTmp = prev[prevTmp.X, prevTmp.Y];
								}
								path.Add(new Pair(x1, y1));
							}
							path.Reverse();
							return path;
						}
					
						if (field[next.X, next.Y]) { // если там можно пройти
							queue.Enqueue(next);
							prev[next.X, next.Y] = cur;
							field[next.X, next.Y] = false;
						}
					}
				}
			}
		}

		// для случая, если пути нет
		return path;
	}
	#endregion Bfs

	#region A*
	#region Const
	/// <summary>
	/// A diagonal step costs about 1.414 and a straight one 1, so two straight steps then one
	/// diagonal sum to 3.414.
	/// </summary>
	static float diagonalWeight = Mathf.Sqrt(2);
	static float straightWeight = 1;
	#endregion Const

	/// <summary>
	/// Accumulated step cost per cell. A value of 0 means the cell has not been reached yet.
	/// </summary>
	static float[,] matrix;
	static bool[,] isPassableMatrix;
	static int rows, columns;
	static bool IsTargetFinded;
	//Возможные направления следования
	static readonly Pair[] mask = { new Pair(-1, -1),
									new Pair(1, -1),
									new Pair(-1, 1),
									new Pair(1, 1),
									new Pair(-1, 0),
									new Pair(0, -1),
									new Pair(1, 0),
									new Pair(0, 1) };
	/// <summary>
	/// Index into the pruned target list of the target the search settled on, or -1 if none.
	/// </summary>
	static int finalTarget;

	public static int nums = 0;

	static int GetContainsIndex(Pair point, List<Pair> points) {
		for (int i = 0; i < points.Count; i++) {
			if (point == points[i])
				return i;
		}
		return -1;
	}

	public static List<Pair> FindIt(int[,] map, Pair start, List<Pair> target, out int nearestTarget) {
		// In this overload only cells with value 0 are passable.
		return FindIt(map, start, target, new List<int>(new int[] {  0 }), out nearestTarget);
	}

	public static List<Pair> FindIt(int[,] map, Pair start, List<Pair> target, List<int> allowed, out int nearestTarget) {
		finalTarget = -1; // будем считать, что пути нет

		nums = 0;

		if (target.Contains(start)) {
			nearestTarget = target.IndexOf(start);
			return new List<Pair>();
		}
		IsTargetFinded = false;
		rows = map.GetLength(0);
		columns = map.GetLength(1);

		//инициализация матриц 
		isPassableMatrix = new bool[rows, columns];
		matrix = new float[rows, columns];      
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < columns; j++) {
				isPassableMatrix[i, j] = allowed.Contains(map[i, j]);
			}
		}
		// Writes 1 into the caller's map at the start cell. Passability is already computed, so
		// this search is unaffected.
		map[start.X, start.Y] = 1;
			
			
		List<Pair> given = new List<Pair>(target);
		Find(start, target);
		// The caller indexes the list as it gave it, before Find pruned it.
		nearestTarget = finalTarget < 0 ? -1 : given.IndexOf(target[finalTarget]);

		// Если нет пути
		if (!IsTargetFinded)
			return new List<Pair>();


		List<Pair> path = new List<Pair>();
		GetPath(path, target[finalTarget]);
		List<Pair> fromStart = new List<Pair>();
		// GetPath collects cells from the target backward, so reversing puts them in walking
		// order, ending at the target.
		for (int i = path.Count - 1; i >= 0; --i) {
			fromStart.Add(path[i]);
		}

		return fromStart;
	}

	static bool IsNeighboor(Pair a, Pair b) {
		return Mathf.Abs(a.X - b.X) <= 1 && Mathf.Abs(a.Y - b.Y) <= 1;
	}

	static void Find(Pair start, List<Pair> target) {
		List<Pair> startPoint = new List<Pair>();
		startPoint.Add(start);
		Find(startPoint, target);
	}

	static bool RemoveUnreachableTargets(List<Pair> targets) {
		for (int i = 0; i < targets.Count; i++) {
			if (!InRange(targets[i]) || !isPassableMatrix[targets[i].X, targets[i].Y]) {
				// Decrementing i rechecks the slot that the next element shifts into.
				targets.RemoveAt(i--);
			}
		}
		return targets.Count > 0;
	}
	    
	static void Find(List<Pair> start, List<Pair> target) {
		// Removes out-of-range and impassable targets from the caller's list; finalTarget indexes
		// the pruned list.
		if (!RemoveUnreachableTargets(target)) {
			return;
		}
		//для того, чтоб при некорректных входных данных не возникало исключения переполнения стека
		nums++;
		// Limits the search to rows + columns frontier levels, for example 20 on a 10×10 map. Past
		// that it ends with no target.
		if (nums > rows + columns)
			return;
		List<Pair> next = new List<Pair>();
		foreach (Pair point in start) {
			foreach (Pair direction in mask) {
				Pair current = point + direction;
				if (target.Contains(current)) {
					float weight = matrix[point.X, point.Y] + GetWeight(point, current);
					// Every point of the frontier is still checked after the first hit. A later
					// hit replaces finalTarget only when it lowers that target cell's own stored
					// cost.
					if (IsTargetFinded) {
						if (matrix[current.X, current.Y] > weight) {     
							matrix[current.X, current.Y] = weight;
							finalTarget = target.IndexOf(current);
						}
					} else {
						matrix[current.X, current.Y] = weight;
						finalTarget = target.IndexOf(current);
						IsTargetFinded = true;
					}
				} else {
					TryAddNext(current, point, next);
				}
			}
		}
		// Each frontier is one recursion level, and recursion stops after the first level that
		// reaches any target.
		if (!IsTargetFinded)
			Find(next, target);
	}

	static void TryAddNext(Pair current, Pair startPoint, List<Pair> next) {
		if (InRange(current))
			if (isPassableMatrix[current.X, current.Y] || !isPassableMatrix[startPoint.X, startPoint.Y]) {
				float newValue = matrix[startPoint.X, startPoint.Y] + GetWeight(startPoint, current);
				if ((matrix[current.X, current.Y] == 0) || (matrix[current.X, current.Y] > newValue)) {
					next.Add(current);
					matrix[current.X, current.Y] = newValue;
				}
			}
	}

	static bool InRange(Pair target) {
		return (target.X >= 0) && (target.X < rows) && (target.Y >= 0) && (target.Y < columns);
	}

	static bool IsDiagonal(Pair a, Pair b) {
		return (Mathf.Abs(a.X - b.X) == 1) && (Mathf.Abs(a.Y - b.Y) == 1);
	}

	static float GetWeight(Pair a, Pair b) {
		return IsDiagonal(a, b) ? diagonalWeight : straightWeight;
	}

	static void GetPath(List<Pair> path, Pair target) {
		path.Add(target);
		// Stops at a cell whose cost is exactly 1, one straight step from the start.
		if (matrix[target.X, target.Y] == 1) {
			return;
		}
		List<Pair> next = new List<Pair>();
		foreach (Pair n in mask) {
			Pair coord = target + n;
			if (InRange(coord))  {
				if (matrix[coord.X, coord.Y] != 0)
					next.Add(coord);
			}
		}
		// Steps to the neighbour with the smallest nonzero cost. Cells with cost 0 are unreached
		// and are skipped.
		Pair minPos = next[0];
		for (int i = 1; i < next.Count; i++) {
			if (matrix[minPos.X, minPos.Y] > matrix[next[i].X, next[i].Y])
				minPos = next[i];
		}
		GetPath(path, minPos);
	}

	static void DebugMap() {
		string s = string.Empty;
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < columns; j++) {
				string str = string.Format("{0:0.00}", matrix[i, j]);
				s += str + " ";
			}
			s += '\n';
		}
		Debug.Log(s);
	}
	#endregion A*
}
