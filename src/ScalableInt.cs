using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores the number in base-10000 chunks, least significant first, so [2345, 1] is 12345. Once
/// normalised, each chunk is 0..9999 and there are no high zero chunks.
/// </summary>
[Serializable]
public class ScalableInt
{
	public List<uint> value;

	public ScalableInt(List<uint> startValue)
	{
		value = new List<uint>(startValue);
	}

	public static ScalableInt Set(List<uint> newValue)
	{
		ScalableInt scalableInt = new ScalableInt(new List<uint>(newValue));
		scalableInt.correctDidgits();
		return scalableInt;
	}

	public static ScalableInt Set(uint newValue)
	{
		List<uint> list = new List<uint>();
		list.Add(newValue);
		return Set(list);
	}

	public List<uint> getValue()
	{
		return new List<uint>(value);
	}

	public uint getValueAt(int index)
	{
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
			string text2 = value[i].ToString();
			while (text2.Length < 4)
			{
				text2 = "0" + text2;
			}
			// Chunks are prepended because index 0 holds the lowest digits.
			text = text2 + text;
		}
		while (text.Length > 1 && text[0] == "0"[0])
		{
			text = text.Remove(0, 1);
		}
		// Starts three digits from the right and steps by four, since each insert lengthens the
		// text by one. For example, 1234567 becomes 1,234,567.
		for (int num = 3; num < text.Length; num += 4)
		{
			text = text.Insert(text.Length - num, MonoInjector<TextModel>.main.didgitOperator);
		}
		if (outputDidgitCount > 0)
		{
			// This split and the trailing trim below assume the separator is a single character.
			string[] array = text.Split(MonoInjector<TextModel>.main.didgitOperator[0]);
			if (outputDidgitCount > array.Length)
			{
				outputDidgitCount = array.Length;
			}
			text = string.Empty;
			for (int j = 0; j < outputDidgitCount; j++)
			{
				text = text + array[j] + MonoInjector<TextModel>.main.didgitOperator;
			}
			text = text.Substring(0, text.Length - 1);
			// The suffix is chosen from how many digit groups were dropped.
			text += MonoInjector<TextModel>.main.GenerateDidgitStepSuffix(array.Length - outputDidgitCount);
		}
		// This is reached only when the value has no chunks.
		if (text == string.Empty)
		{
			return "0";
		}
		return text;
	}

	public ScalableInt Add(ScalableInt other)
	{
		ScalableInt scalableInt = new ScalableInt(getValue());
		if (other.getCount() > scalableInt.getCount())
		{
			scalableInt.IncreaseDidgit(other.getCount() - scalableInt.getCount());
		}
		// Chunk sums reach at most 19998, so they fit in a uint until the carries are fixed below.
		for (int i = 0; i < scalableInt.getCount() && i < other.getCount(); i++)
		{
			scalableInt.setValueAt(i, scalableInt.getValueAt(i) + other.getValueAt(i));
		}
		scalableInt.correctDidgits();
		return scalableInt;
	}

	private void SubtractAt(int index, uint theValue)
	{
		// Borrows 1 from the next chunk, recursively, for each 10000 added. A higher non-zero
		// chunk always exists because Subtract runs only when this is greater than other.
		while (getValueAt(index) < theValue)
		{
			SubtractAt(index + 1, 1u);
			setValueAt(index, getValueAt(index) + 10000);
		}
		setValueAt(index, getValueAt(index) - theValue);
	}

	public ScalableInt Subtract(ScalableInt other)
	{
		// Results stop at zero rather than going negative.
		if (other >= this)
		{
			return Set(0u);
		}
		ScalableInt scalableInt = new ScalableInt(getValue());
		for (int i = 0; i < other.getCount(); i++)
		{
			scalableInt.SubtractAt(i, other.getValueAt(i));
		}
		// Drops the high zero chunks left by borrowing, because Compare ranks by chunk count
		// first.
		scalableInt.TestToTruncate();
		return scalableInt;
	}

	public ScalableInt Multiply(decimal factor)
	{
		ScalableInt scalableInt = Set(0u);
		scalableInt.IncreaseDidgit(getCount() - 1);
		// Works from the highest chunk down. Each fractional part is scaled by 10000 into the next
		// lower chunk, and the lowest step rounds. For example, chunk[1]=1 with factor 1.5 adds 1
		// to chunk[1] and 5000 to chunk[0].
		for (int num = getCount() - 1; num >= 0; num--)
		{
			decimal d = (decimal)getValueAt(num) * factor;
			uint num2 = (uint)d;
			scalableInt.setValueAt(num, num2 + scalableInt.getValueAt(num));
			for (int num3 = num; num3 >= 1; num3--)
			{
				d = (d - (decimal)num2) * new decimal(10000);
				num2 = (uint)d;
				if (num3 == 1)
				{
					num2 = (uint)Mathf.RoundToInt((float)d);
				}
				scalableInt.setValueAt(num3 - 1, num2 + scalableInt.getValueAt(num3 - 1));
			}
		}
		scalableInt.correctDidgits();
		scalableInt.TestToTruncate();
		return scalableInt;
	}

	public void correctDidgits()
	{
		// The count is re-read on every pass, so a carry into an appended chunk is also
		// normalised.
		for (int i = 0; i < getCount(); i++)
		{
			if (getValueAt(i) > 9999)
			{
				if (i + 1 == getCount())
				{
					valueConcat(0u);
				}
				uint num = getValueAt(i) / 10000;
				setValueAt(i + 1, getValueAt(i + 1) + num);
				setValueAt(i, getValueAt(i) - num * 10000);
			}
		}
	}

	public static ScalableInt operator +(ScalableInt first, ScalableInt second)
	{
		return first.Add(second);
	}

	public static ScalableInt operator +(ScalableInt first, uint second)
	{
		ScalableInt scalableInt = first;
		List<uint> list = new List<uint>();
		list.Add(second);
		return scalableInt.Add(new ScalableInt(list));
	}

	public static ScalableInt operator +(uint first, ScalableInt second)
	{
		ScalableInt scalableInt = second;
		List<uint> list = new List<uint>();
		list.Add(first);
		return scalableInt.Add(new ScalableInt(list));
	}

	public static ScalableInt operator +(ScalableInt first, int second)
	{
		ScalableInt scalableInt = first;
		List<uint> list = new List<uint>();
		list.Add((uint)second);
		return scalableInt.Add(new ScalableInt(list));
	}

	public static ScalableInt operator +(int first, ScalableInt second)
	{
		ScalableInt scalableInt = second;
		List<uint> list = new List<uint>();
		list.Add((uint)first);
		return scalableInt.Add(new ScalableInt(list));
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
		if (first.value.Count == 0)
		{
			first = Set(0u);
		}
		if (second.value.Count == 0)
		{
			second = Set(0u);
		}
		// More chunks means larger only when neither side has high zero chunks.
		if (first.value.Count != second.value.Count)
		{
			greater = first.value.Count > second.value.Count;
			smaller = first.value.Count < second.value.Count;
			equals = false;
			return;
		}
		for (int num = first.value.Count - 1; num >= 0; num--)
		{
			if (first.value[num] > second.value[num])
			{
				greater = true;
				smaller = false;
				equals = false;
				return;
			}
			if (first.value[num] < second.value[num])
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
		Compare(first, second, out var greater, out var _, out var _);
		return greater;
	}

	public static bool operator ==(ScalableInt first, ScalableInt second)
	{
		Compare(first, second, out var _, out var _, out var equals);
		return equals;
	}

	public static bool operator !=(ScalableInt first, ScalableInt second)
	{
		return !(first == second);
	}

	public static bool operator <(ScalableInt first, ScalableInt second)
	{
		Compare(first, second, out var _, out var smaller, out var _);
		return smaller;
	}

	public static bool operator >=(ScalableInt first, ScalableInt second)
	{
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
