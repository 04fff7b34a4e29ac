/*
 * Parses a comma-separated list of integers such as "3,2,4" into interval sizes. It offers them by
 * index, as a sequence, as a total (9 here) and as running sums. The pattern and total are fixed
 * at construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.Facet.DefaultWidgetSet
{
  public class IntervalsContainer : IEnumerable<int>
  {
    private const char Delimeter = ',';
    private readonly string pattern;
    private readonly int totalLength;
    private readonly List<int> intervals = new List<int>();

    public IntervalsContainer(string intervalsPattern)
    {
      Parse(intervalsPattern);
      pattern = intervalsPattern;
      totalLength = GetTotalLength();
    }

    /// <summary>
    /// The sum includes the interval at index: for "3,2,4", LengthTo(1) is 3 + 2 = 5. An index past
    /// the last interval throws from the list indexer.
    /// </summary>
    public int LengthTo(int index)
    {
      var sum = 0;
      for (int i = 0; i <= index; i++)
        sum += intervals[i];
      return sum;
    }

    public string Pattern
    {
      get { return pattern; }
    }

    public int TotalLength
    {
      get { return totalLength; }
    }

    public int Count
    {
      get { return intervals.Count; }
    }

    public int this[int index]
    {
      get { return intervals[index]; }
    }

    private void Parse(string intervalsPattern)
    {
      // An empty pattern gives no intervals and a total of 0.
      if (intervalsPattern == string.Empty)
        return;

      var strnumbers = intervalsPattern.Split(Delimeter);
      try
      {
        foreach (string strnumber in strnumbers)
          intervals.Add(Convert.ToInt32(strnumber));
      }
      catch (FormatException e)
      {
        // Format and overflow errors, including an empty item as in "3,,2", are rethrown as
        // ArgumentException naming the parameter.
        throw new ArgumentException("Неправильный формат строки описания интервалов.", "intervalsPattern", e);
      }
      catch (OverflowException e)
      {
        throw new ArgumentException("Неправильные значения в строке описания интервалов.", "intervalsPattern", e);
      }
    }

    private int GetTotalLength()
    {
      return intervals.Sum();
    }

    public IEnumerator<int> GetEnumerator()
    {
      return intervals.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
