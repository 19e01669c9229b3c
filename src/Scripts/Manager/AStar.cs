/*
 * Finds a shortest path on a grid by breadth-first search: every step costs the same, so the first
 * time the target is reached the path is shortest in steps. SetGrid must be called before FindWay
 * and keeps the given array, read as grid[y, x]; a 0 cell blocks, any other value can be walked,
 * and the target cell is entered whatever it holds. isDia adds the four diagonal neighbours to the
 * four straight ones.
 */
using System.Collections.Generic;

namespace AStar
{
    public struct Point
    {
        public int x;   //列
        public int y;   //行

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// 寻路 grid[row, col] 1可走 0阻挡; 起点和终点总是可进入
    /// </summary>
    public class PathFinder
    {
        public bool isDia;

        private byte[,] grid;

        /// <summary>
        /// The first four pairs are the straight moves and the last four the diagonals, so a count
        /// of 4 uses only straight moves.
        /// </summary>
        private static readonly int[] DX = { 0, 0, -1, 1, -1, 1, -1, 1 };
        private static readonly int[] DY = { -1, 1, 0, 0, -1, -1, 1, 1 };

        public void SetGrid(byte[,] grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// 最短路径(含起点和终点), 无路返回null
        /// </summary>
        public List<Point> FindWay(Point from, Point to)
        {
            int row = grid.GetLength(0);
            int col = grid.GetLength(1);
            // A start or end outside the grid, or both on the same cell, gives null rather than a
            // one-point path.
            if (!InGrid(from, row, col) || !InGrid(to, row, col) || (from.x == to.x && from.y == to.y))
            {
                return null;
            }
            // Each cell stores its predecessor as y*col+x, or -1 while unvisited; the start points
            // to itself so it counts as visited. With col 5, cell (x 2, y 1) is stored as 7 and
            // read back as 7%5=2, 7/5=1.
            int[,] parent = new int[row, col];
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    parent[i, j] = -1;
                }
            }
            int dirNum = isDia ? 8 : 4;
            Queue<Point> open = new Queue<Point>();
            open.Enqueue(from);
            parent[from.y, from.x] = from.y * col + from.x;
            while (open.Count > 0)
            {
                Point p = open.Dequeue();
                for (int d = 0; d < dirNum; d++)
                {
                    Point n = new Point(p.x + DX[d], p.y + DY[d]);
                    if (!InGrid(n, row, col) || parent[n.y, n.x] >= 0)
                    {
                        continue;
                    }
                    bool isEnd = n.x == to.x && n.y == to.y;
                    // A diagonal step checks only the cell it lands on, so it can pass between two
                    // blocked straight neighbours.
                    if (!isEnd && grid[n.y, n.x] == 0)
                    {
                        continue;
                    }
                    parent[n.y, n.x] = p.y * col + p.x;
                    // The target is tested when first reached rather than when dequeued; with
                    // equal step costs this still gives a shortest path.
                    if (isEnd)
                    {
                        List<Point> lst = new List<Point>();
                        // Walks the predecessors back to the start and then reverses, so the list
                        // runs from start to target and holds both.
                        for (Point c = n; c.x != from.x || c.y != from.y; )
                        {
                            lst.Add(c);
                            int k = parent[c.y, c.x];
                            c = new Point(k % col, k / col);
                        }
                        lst.Add(from);
                        lst.Reverse();
                        return lst;
                    }
                    open.Enqueue(n);
                }
            }
            return null;
        }

        private static bool InGrid(Point p, int row, int col)
        {
            return p.x >= 0 && p.x < col && p.y >= 0 && p.y < row;
        }
    }
}
