using System;
using System.Collections.Generic;

public static class ListExtension
{	
	//Replaced with for loop because there's some weird bug with list.ConvertAll on IOS devices
	public static List<OutputType> ConvertAll_REPLACEMENT<InputType, OutputType>(this List<InputType> inputList, Func<InputType, OutputType> converter)
	{
		// Capacity is set to the input count so adding never reallocates.
		var result = new List<OutputType>(inputList.Count);
		
		for(int i = 0; i < inputList.Count; i++)
		{
			result.Add(converter(inputList[i]));
		}
		
		return result;
	}
	
	//see comment above
	public static void ForEach_REPLACEMENT<InputType>(this List<InputType> inputList, Action<InputType> action)
	{
		// Indexing the list live means items added by the action during the loop are also visited.
		for(int i = 0; i < inputList.Count; i++)
		{
			action(inputList[i]);
		}
	}
}
