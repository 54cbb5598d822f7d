using System;

namespace Veltenex.Types {
	/// <summary>
	/// Counts bytes and provides many conversion methods.
	/// </summary>
	public class BytesCounter {
		/// <summary>
		/// Variable that contains the number of bytes counted so far.
		/// </summary>
		protected ulong total = 0;
		
		/// <summary>
		/// Converts the total number of bytes in a human-readable string.
		/// </summary>
		/// <returns></returns>
		public string ToHuman() {
			ulong T = total;
			string TUnit = "Bytes";
			// The switch happens above 100000 rather than 1024, so up to six digits stay in the
			// current unit. For example, 150000 becomes 146 KBytes by truncating division.
			if(T > 100000) {
				T = T / 1024;
				TUnit = "KBytes";
			}
			// The second step applies to the already divided value. For example, 200000000 becomes
			// 195312 KBytes and then 190 MBytes. There is no larger unit.
			if(T > 100000) {
				T = T / 1024;
				TUnit = "MBytes";
			}
			
			return( T.ToString() + " " + TUnit );
		}
		
		/// <summary>
		/// Returns the human-readable string.
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			return( ToHuman() );
		}
		
		/// <summary>
		/// Determines if two BytesCounter instances contain the same number of bytes.
		/// </summary>
		/// <param name="x">A BytesCounter instance.</param>
		/// <param name="y">Another BytesCounter instance.</param>
		/// <returns></returns>
		public static bool operator ==(BytesCounter x, BytesCounter y) {
			// ReferenceEquals avoids calling this operator again. Two nulls compare equal.
			if(ReferenceEquals(x, y)) return(true);
			if(ReferenceEquals(x, null) || ReferenceEquals(y, null)) return(false);
			return( x.total == y.total );
		}
		
		/// <summary>
		/// Determines if two BytesCounter instances contain different number of bytes.
		/// </summary>
		/// <param name="x">A BytesCounter instance.</param>
		/// <param name="y">Another BytesCounter instance.</param>
		/// <returns></returns>
		public static bool operator !=(BytesCounter x, BytesCounter y) {
			return( ! ( x == y ) );
		}
		
		/// <summary>
		/// Adds the number of bytes contained in the second BytesCounter instance to the first one.
		/// </summary>
		/// <param name="x">A BytesCounter instance.</param>
		/// <param name="y">Another BytesCounter instance.</param>
		/// <returns>A new BytesCounter instance containing the total number of bytes.</returns>
		public static BytesCounter operator +(BytesCounter x, BytesCounter y) {
			// Every + returns a new instance and leaves both operands unchanged. A null operand
			// throws NullReferenceException.
			BytesCounter Temp = new BytesCounter();
			// In an unchecked context, a sum past ulong.MaxValue wraps around.
			Temp.total = x.total + y.total;
			return(Temp);
		}
		
		/// <summary>
		/// Adds an unsigned integer to the bytes counter.
		/// </summary>
		/// <param name="x">A BytesCounter instance.</param>
		/// <param name="y">An unsigned integer, representing the number of bytes to add to the counter.</param>
		/// <returns>A new BytesCounter instance containing the total number of bytes.</returns>
		public static BytesCounter operator +(BytesCounter x, uint y) {
			BytesCounter Temp = new BytesCounter();
			Temp.total = x.total + y;
			return(Temp);
		}
		
		/// <summary>
		/// Adds an integer to the bytes counter.
		/// </summary>
		/// <param name="x">A BytesCounter instance.</param>
		/// <param name="y">An integer, representing the number of bytes to add to the counter.</param>
		/// <returns>A new BytesCounter instance containing the total number of bytes.</returns>
		public static BytesCounter operator +(BytesCounter x, int y) {
			BytesCounter Temp = new BytesCounter();
			// Convert.ToUInt64 throws OverflowException for a negative int, so this operator can
			// never lower the count.
			Temp.total = x.total + Convert.ToUInt64(y);
			return(Temp);
		}
		
		/// <summary>
		/// Adds an unsigned long integer to the bytes counter.
		/// </summary>
		/// <param name="x">A BytesCounter instance.</param>
		/// <param name="y">An unsigned long integer, representing the number of bytes to add to the counter.</param>
		/// <returns>A new BytesCounter instance containing the total number of bytes.</returns>
		public static BytesCounter operator +(BytesCounter x, ulong y) {
			BytesCounter Temp = new BytesCounter();
			Temp.total = x.total + y;
			return(Temp);
		}
		
		/// <summary>
		/// Used to determine equality with another BytesCounter instance.
		/// </summary>
		/// <param name="obj">A BytesCounter instance.</param>
		/// <returns></returns>
		public override bool Equals(object obj) {
			// A null obj fails the is test and returns false.
			if(!(obj is BytesCounter)) return(false);
			else return( this == ((BytesCounter)obj) );
		}
		
		/// <summary>
		/// Returns a hash code based on the number of bytes.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode() {
			// Equal totals give equal hashes, which matches ==.
			return total.GetHashCode();
		}
	}
}
