/*
 * Parses a decimal string that may use either '.' or ',' as its separator by splitting it and
 * adding the integer and fractional parts.
 */
using UnityEngine;
using System;

//---------------------------------------------------------------------------
public static class Float
{
	  public static float Parse(string number, System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo ci = null)
	  {
	  	char[] 		sep 	= { '.', ',' };
		string[] 	number2 = number.Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
		
		float	int_part 		= int.Parse(number2[0]);
		int 	decimal_count 	= 0;
		int 	decimal_base 	= 1;
		
		float 	float_part		= 0;
		
		if(number2.Length > 1)
		{
			decimal_count = number2[1].Length;
		
			string	_base = "1";
			for (int i = 0; i < decimal_count; i++)  { _base = _base + "0"; }
			
			decimal_base = int.Parse(_base);
			
			// For "3,25", decimal_base becomes 100, so float_part is 25/100 = 0.25 and the result
			// is 3.25. For "-3.25" the sign is copied, giving -3 + -0.25.
			float_part = (float)(int.Parse(number2[1])) / (float)(decimal_base);
			
			if(number2[0].TrimStart().StartsWith("-")) float_part = -float_part;
		}
		
		float value = int_part + float_part;
		
		return value;
	  }
}
