/*
 * Keeps the character's position and every MovePoint-tagged object's position in one list sorted
 * left to right by x, plus a cursor into it. The constructor builds and sorts the list, then
 * points the cursor at the character's position. The step methods move one point left or right and
 * stop at either end instead of wrapping.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FruitsModule
{
    public class MovePoints
    {
        private List<Vector3> _movePoints;
        private int _currentPoint;

        public MovePoints(Vector3 characterPosition)
        {
            Debug.Log("characterPosition : " + characterPosition);
            _movePoints = new List<Vector3> { characterPosition };
            FindAllMovePoints();
            // OrderBy is stable, so the character's position, added first, stays ahead of any
            // point with an equal x; IndexOf returns the first equal entry.
            _currentPoint = _movePoints.IndexOf(characterPosition);

            Debug.Log("Current index : " + _currentPoint);
        }

        public Vector3 GetLeftPointPosition()
        {
            int newIndex = _currentPoint - 1;
            // At index 0 the cursor stays put, and the first point is returned again.
            if (newIndex >= 0) _currentPoint = newIndex;

            return _movePoints[_currentPoint];
        }

        public Vector3 GetRightPointPosition()
        {
            int newIndex = _currentPoint + 1;
            if (newIndex < _movePoints.Count) _currentPoint = newIndex;

            return _movePoints[_currentPoint];
        }

        public Vector3 GetCurrentPointPosition()
        {
            return _movePoints[_currentPoint];
        }

        private void FindAllMovePoints()
        {
            var points = GameObject.FindGameObjectsWithTag("MovePoint").Select(point => point.transform.position).ToList();

            _movePoints.AddRange(points);
            _movePoints = _movePoints.OrderBy(point => point.x).ToList();

        }
    }
}
