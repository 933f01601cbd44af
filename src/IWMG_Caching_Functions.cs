/*
 * Declares generic operations that take a cache and a flag by reference, so an implementation can
 * overwrite the caller's variables, plus by-reference swaps of two values or two lists.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IWMG_Caching_Functions {
	void updateCacheAndFlagList<T>(
	ref List<T> cache, // Note: When passing to this function u are explicitly telling it that it will modify cache, this also applies during an assignment...
	List<T> val,
	ref bool flag
	);

	void updateCacheAndFlag<T>(
	ref T cache,
	T val,
	ref bool flag
	);	
	
	void SwapVals<T>(
	ref T val1,
	ref T val2
	);	
	
	void SwapValsList<T>(
	ref List<T> val1,
	ref List<T> val2
	);		
}
