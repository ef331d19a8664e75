// Calc.cpp: the definitions of Calc.h.
#include "Calc.h"

namespace Calc
{
	int Adder::Add(int a, int b)
	{
		_Total += a + b;
		return a + b;
	}

	void Adder::Clear()
	{
		_Total = 0;
	}
}
