/*
 * Finds a cheapest path on a byte grid with A*. Cells come off a priority queue ordered by cost so
 * far plus HeuristicEstimate times the straight-line distance to the end, and each cell is closed
 * the first time it comes off. Costs, closed flags and predecessors live in arrays made afresh on
 * each FindPath call, so calls share only the grid, which is held by reference and not copied.
 * FindPath reads the Diagonals, HeuristicEstimate and SearchLimit settings.
 */
using System;
using System.Collections.Generic;

namespace Algorithms
{
    public enum HeuristicFormula
    {
        Euclidean
    }

    public struct PathFinderNode
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// A* over a byte grid indexed [x, y]: 0 is blocked, any other value is the cost of stepping onto
    /// that cell.
    /// </summary>
    public class PathFinder
    {
        private byte[,] mGrid;

        public HeuristicFormula Formula { get; set; }
        public bool Diagonals { get; set; }
        public bool HeavyDiagonals { get; set; }
        public int HeuristicEstimate { get; set; }
        public bool PunishChangeDirection { get; set; }
        public bool TieBreaker { get; set; }
        public int SearchLimit { get; set; }
        public bool DebugProgress { get; set; }
        public bool DebugFoundPath { get; set; }

        public PathFinder(byte[,] grid)
        {
            mGrid = grid;
        }

        /// <summary>
        /// The cells from start to end, both included, or null when there is no path or more than
        /// SearchLimit cells were closed.
        /// </summary>
        public List<PathFinderNode> FindPath(Point start, Point end)
        {
            int sirka = mGrid.GetLength(0), vyska = mGrid.GetLength(1);
            int[,] cena = new int[sirka, vyska];
            int[,] odkial = new int[sirka, vyska];
            bool[,] zavrete = new bool[sirka, vyska];
            int zavretych = 0;
            int[,] smery = Diagonals
                ? new int[,] { { 1, 0 }, { 0, -1 }, { -1, 0 }, { 0, 1 }, { 1, 1 }, { 1, -1 }, { -1, 1 }, { -1, -1 } }
                : new int[,] { { 1, 0 }, { 0, -1 }, { -1, 0 }, { 0, 1 } };
            for (int x = 0; x < sirka; x++)
                for (int y = 0; y < vyska; y++)
                    cena[x, y] = int.MaxValue;

            PriorityQueue<(int X, int Y), double> otvorene = new PriorityQueue<(int X, int Y), double>();
            cena[start.X, start.Y] = 0;
            otvorene.Enqueue((start.X, start.Y), 0);

            while (otvorene.TryDequeue(out (int X, int Y) uzol, out _))
            {
                // A cell can be queued several times as its cost falls; stale copies that come out
                // after it is closed are skipped here.
                if (zavrete[uzol.X, uzol.Y])
                    continue;
                zavrete[uzol.X, uzol.Y] = true;

                if (uzol.X == end.X && uzol.Y == end.Y)
                {
                    List<PathFinderNode> cesta = new List<PathFinderNode> { new PathFinderNode { X = uzol.X, Y = uzol.Y } };
                    while (cesta[0].X != start.X || cesta[0].Y != start.Y)
                    {
                        int predchodca = odkial[cesta[0].X, cesta[0].Y];
                        // Predecessors are stored as x * vyska + y: with vyska 10, cell (3, 4) is
                        // 34, and 34 / 10 and 34 % 10 give it back.
                        cesta.Insert(0, new PathFinderNode { X = predchodca / vyska, Y = predchodca % vyska });
                    }
                    return cesta;
                }

                // Counts closed cells other than the end. With SearchLimit 0, any path longer than
                // the start alone gives null, while a start equal to the end still returns one
                // cell.
                if (++zavretych > SearchLimit)
                    return null;

                for (int s = 0; s < smery.GetLength(0); s++)
                {
                    int nx = uzol.X + smery[s, 0], ny = uzol.Y + smery[s, 1];
                    if (nx < 0 || ny < 0 || nx >= sirka || ny >= vyska || mGrid[nx, ny] == 0 || zavrete[nx, ny])
                        continue;

                    // A step costs the destination cell's value, the same for diagonal and
                    // straight moves; the start cell's own value is neither counted nor checked.
                    int novaCena = cena[uzol.X, uzol.Y] + mGrid[nx, ny];
                    if (novaCena < cena[nx, ny])
                    {
                        cena[nx, ny] = novaCena;
                        odkial[nx, ny] = uzol.X * vyska + uzol.Y;
                        double h = HeuristicEstimate * Math.Sqrt((nx - end.X) * (nx - end.X) + (ny - end.Y) * (ny - end.Y));
                        otvorene.Enqueue((nx, ny), novaCena + h);
                    }
                }
            }
            return null;
        }
    }
}
