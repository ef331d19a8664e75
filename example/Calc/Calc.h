// Calc.h: a small Managed C++ sample for the add-in.
#pragma once

namespace Calc
{
	///<summary>
	/// Adds numbers and keeps their total.
	///</summary>
	public __gc class Adder
	{
	public:
		///<summary>
		/// The total of all sums so far.
		///</summary>
		int _Total;

		///<summary>
		/// Adds two numbers to the total.
		///</summary>
		///<param name="a">The first number.</param>
		///<param name="b">The second number.</param>
		///<returns>Their sum.</returns>
		int Add(int a, int b);

		///
		void Clear();
	};
}
