/*
 * Stores a non-negative whole number as a list of base-10000 chunks, least significant first, so
 * value[0] holds the lowest four decimal digits. Arithmetic methods copy the list and work chunk
 * by chunk. They then normalize the result: correctDidgits pushes any chunk above 9999 into the
 * next chunk, and TestToTruncate drops zero chunks at the top. Comparisons rely on that trimmed
 * form, and GetString turns the chunks back into grouped decimal text using the separator and
 * suffix supplied by TextModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ScalableInt
{
	public List<uint> value;

	public ScalableInt(List<uint> startValue)
	{
		// Copies the list so the caller's list is not shared with this instance.
		value = new List<uint>(startValue);
	}

	public static ScalableInt Set(List<uint> newValue)
	{
		ScalableInt result = new ScalableInt(newValue);
		// Chunks passed in may exceed 9999, and normalizing carries them upward, so {12000}
		// becomes {2000, 1}.
		result.correctDidgits();
		return result;
	}

	public static ScalableInt Set(uint newValue)
	{
		return Set(new List<uint> { newValue });
	}

	public List<uint> getValue()
	{
		return new List<uint>(value);
	}

	public uint getValueAt(int index)
	{
		// Indexes past the top read as 0, which lets Add and SubtractAt treat a shorter number as
		// padded with zero chunks.
		if (value.Count > index)
		{
			return value[index];
		}
		return 0u;
	}

	public int getCount()
	{
		return value.Count;
	}

	public void setValueAt(int index, uint value)
	{
		this.value[index] = value;
	}

	public void valueConcat(uint value)
	{
		this.value.Add(value);
	}

	public string GetString()
	{
		return GetString(0);
	}

	public string GetString(int outputDidgitCount)
	{
		string text = string.Empty;
		for (int i = 0; i < value.Count; i++)
		{
			string chunkText = value[i].ToString();
			// Pads every chunk to four digits so inner zeros survive, and prepending puts higher
			// chunks first, so {5, 12} gives "00120005".
			while (chunkText.Length < 4)
			{
				chunkText = "0" + chunkText;
			}
			text = chunkText + text;
		}
		// Strips leading zeros but keeps one character, so a zero value prints "0".
		while (text.Length > 1 && text[0] == '0')
		{
			text = text.Remove(0, 1);
		}
		// Inserts the separator every three digits counted from the right, and the step of 4
		// covers the one separator character already inserted, so "120005" becomes "120",
		// separator, "005".
		for (int position = 3; position < text.Length; position += 4)
		{
			text = text.Insert(text.Length - position, MonoInjector<TextModel>.main.didgitOperator);
		}
		if (outputDidgitCount > 0)
		{
			// Keeps only the first outputDidgitCount groups and appends a suffix built from the
			// number of groups dropped.
			string[] groups = text.Split(MonoInjector<TextModel>.main.didgitOperator[0]);
			if (outputDidgitCount > groups.Length)
			{
				outputDidgitCount = groups.Length;
			}
			text = string.Empty;
			for (int j = 0; j < outputDidgitCount; j++)
			{
				text = text + groups[j] + MonoInjector<TextModel>.main.didgitOperator;
			}
			// Removes the separator added after the last kept group.
			text = text.Substring(0, text.Length - 1);
			text += MonoInjector<TextModel>.main.GenerateDidgitStepSuffix(groups.Length - outputDidgitCount);
		}
		if (text == string.Empty)
		{
			return "0";
		}
		return text;
	}

	public ScalableInt Add(ScalableInt other)
	{
		ScalableInt result = new ScalableInt(getValue());
		if (other.getCount() > result.getCount())
		{
			// Pads the copy with zero chunks so the loop covers every chunk of other; each sum is
			// at most 19998 and is carried afterwards.
			result.IncreaseDidgit(other.getCount() - result.getCount());
		}
		for (int i = 0; i < result.getCount() && i < other.getCount(); i++)
		{
			result.setValueAt(i, result.getValueAt(i) + other.getValueAt(i));
		}
		result.correctDidgits();
		return result;
	}

	private void SubtractAt(int index, uint theValue)
	{
		// Borrows 1 from the next chunk, recursively, until this chunk can cover theValue, adding
		// 10000 for each borrow.
		while (getValueAt(index) < theValue)
		{
			SubtractAt(index + 1, 1u);
			setValueAt(index, getValueAt(index) + 10000);
		}
		setValueAt(index, getValueAt(index) - theValue);
	}

	public ScalableInt Subtract(ScalableInt other)
	{
		// A result that would fall below zero becomes zero instead.
		if (other >= this)
		{
			return Set(0u);
		}
		ScalableInt result = new ScalableInt(getValue());
		for (int i = 0; i < other.getCount(); i++)
		{
			result.SubtractAt(i, other.getValueAt(i));
		}
		// Borrows can leave zero chunks at the top, and removing them keeps the chunk-count
		// comparison valid.
		result.TestToTruncate();
		return result;
	}

	public ScalableInt Multiply(decimal factor)
	{
		// The result starts with as many zero chunks as this number has.
		ScalableInt result = Set(0u);
		result.IncreaseDidgit(getCount() - 1);
		for (int index = getCount() - 1; index >= 0; index--)
		{
			// The whole part of each chunk's product stays at that chunk's index, while the
			// fraction is scaled by 10000 and spread into lower chunks, rounded at the lowest one.
			// For example, {0, 1} times 0.5 puts 0 at index 1 and 5000 at index 0, giving 5000.
			decimal product = getValueAt(index) * factor;
			uint whole = (uint)product;
			result.setValueAt(index, whole + result.getValueAt(index));
			for (int lower = index; lower >= 1; lower--)
			{
				product = (product - whole) * 10000m;
				whole = (uint)product;
				if (lower == 1)
				{
					whole = (uint)Mathf.RoundToInt((float)product);
				}
				result.setValueAt(lower - 1, whole + result.getValueAt(lower - 1));
			}
		}
		result.correctDidgits();
		result.TestToTruncate();
		return result;
	}

	public void correctDidgits()
	{
		// The loop reads getCount on every pass, so a chunk appended by a carry is also checked.
		for (int i = 0; i < getCount(); i++)
		{
			if (getValueAt(i) > 9999)
			{
				if (i + 1 == getCount())
				{
					valueConcat(0u);
				}
				uint carry = getValueAt(i) / 10000;
				setValueAt(i + 1, getValueAt(i + 1) + carry);
				setValueAt(i, getValueAt(i) - carry * 10000);
			}
		}
	}

	public static ScalableInt operator +(ScalableInt first, ScalableInt second)
	{
		return first.Add(second);
	}

	public static ScalableInt operator +(ScalableInt first, uint second)
	{
		return first.Add(new ScalableInt(new List<uint> { second }));
	}

	public static ScalableInt operator +(uint first, ScalableInt second)
	{
		return second.Add(new ScalableInt(new List<uint> { first }));
	}

	public static ScalableInt operator +(ScalableInt first, int second)
	{
		return first.Add(new ScalableInt(new List<uint> { (uint)second }));
	}

	public static ScalableInt operator +(int first, ScalableInt second)
	{
		return second.Add(new ScalableInt(new List<uint> { (uint)first }));
	}

	public static ScalableInt operator -(ScalableInt first, ScalableInt second)
	{
		return first.Subtract(second);
	}

	public static ScalableInt operator -(ScalableInt first, uint second)
	{
		return first.Subtract(Set(second));
	}

	public static ScalableInt operator *(ScalableInt first, decimal second)
	{
		return first.Multiply(second);
	}

	public static ScalableInt operator *(decimal first, ScalableInt second)
	{
		return second.Multiply(first);
	}

	private static void Compare(ScalableInt first, ScalableInt second, out bool greater, out bool smaller, out bool equals)
	{
		// Empty lists compare as zero.
		if (first.value.Count == 0)
		{
			first = Set(0u);
		}
		if (second.value.Count == 0)
		{
			second = Set(0u);
		}
		// The number with more chunks counts as larger, which holds only while zero chunks at the
		// top are trimmed.
		if (first.value.Count != second.value.Count)
		{
			greater = first.value.Count > second.value.Count;
			smaller = first.value.Count < second.value.Count;
			equals = false;
			return;
		}
		// When both have the same length, the first differing chunk from the top decides.
		for (int i = first.value.Count - 1; i >= 0; i--)
		{
			if (first.value[i] > second.value[i])
			{
				greater = true;
				smaller = false;
				equals = false;
				return;
			}
			if (first.value[i] < second.value[i])
			{
				greater = false;
				smaller = true;
				equals = false;
				return;
			}
		}
		greater = false;
		smaller = false;
		equals = true;
	}

	public static bool operator >(ScalableInt first, ScalableInt second)
	{
		Compare(first, second, out var greater, out _, out _);
		return greater;
	}

	public static bool operator ==(ScalableInt first, ScalableInt second)
	{
		Compare(first, second, out _, out _, out var equals);
		return equals;
	}

	public static bool operator !=(ScalableInt first, ScalableInt second)
	{
		return !(first == second);
	}

	public static bool operator <(ScalableInt first, ScalableInt second)
	{
		Compare(first, second, out _, out var smaller, out _);
		return smaller;
	}

	public static bool operator >=(ScalableInt first, ScalableInt second)
	{
		// Defined as the negation of < and > respectively, so all four operators derive from the
		// same Compare result.
		return !(first < second);
	}

	public static bool operator <=(ScalableInt first, ScalableInt second)
	{
		return !(first > second);
	}

	public void IncreaseDidgit(int grow)
	{
		for (int i = 0; i < grow; i++)
		{
			value.Add(0u);
		}
	}

	public void TestToTruncate()
	{
		while (value.Count > 1 && value[value.Count - 1] == 0)
		{
			value.RemoveAt(value.Count - 1);
		}
	}
}
