using System;
using UnityEngine;

namespace ValviNia.Game.Items.Model
{
	/// <summary>
	/// Cell address: I is the column (0..6), J the row (0..7, downward), 0.9 units apart.
	/// </summary>
	public struct Coords : IEquatable<Coords>
	{
		public readonly int I;
		public readonly int J;

		public Coords(int i, int j)
		{
			I = i;
			J = j;
		}

		public bool IsNearby(Coords other)
		{
			// Manhattan distance of exactly 1: (2,3) and (2,4) are nearby, but (2,3) and (3,4) are
			// not, and neither is a cell with itself.
			return Math.Abs(I - other.I) + Math.Abs(J - other.J) == 1;
		}

		public Vector3 GetLocalPosition()
		{
			// J is negated so rows go downward: (2,3) gives (2·CELL_SIZE, −3·CELL_SIZE).
			return new Vector3(I * Constants.CELL_SIZE, -J * Constants.CELL_SIZE);
		}

		public bool Equals(Coords other)
		{
			return I == other.I && J == other.J;
		}

		public override bool Equals(object obj)
		{
			return obj is Coords && Equals((Coords) obj);
		}

		public override int GetHashCode()
		{
			// I·8+J is unique while J stays within 0..7; for example, (1,2) gives 10.
			return I * 8 + J;
		}

		public static bool operator ==(Coords a, Coords b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Coords a, Coords b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return "(" + I + ", " + J + ")";
		}
	}
}
