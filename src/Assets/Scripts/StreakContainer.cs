/*
 * Tracks lines of dandelions, the streaks, by streak number. AddToStreak registers each dandelion,
 * and IsStreak is asked as one is collected. DestroyStreak breaks a line, tells its remaining
 * dandelions and clears the witch's inStreak. A broken number stays in m_broken until
 * ResetStreaks, so later dandelions with that number never count.
 */
using System.Collections.Generic;
using UnityEngine;

public class StreakContainer : MonoBehaviour
{
	// the dandelions of each line not yet collected, by Dandelion.streakNum
	private Dictionary<int, List<Dandelion>> m_lines = new Dictionary<int, List<Dandelion>>();
	/// <summary>
	/// Numbers of lines already broken, kept apart from m_lines so a broken line is logged once and
	/// can never score again.
	/// </summary>
	private HashSet<int> m_broken = new HashSet<int>();

	private static StreakContainer _instance;
	public static StreakContainer Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		if (_instance != null)
		{
			Debugging.Error("StreakContainer is a singleton");
		}
		_instance = this;
	}

	public void AddToStreak(Dandelion dandelion)
	{
		List<Dandelion> line;
		if (!m_lines.TryGetValue(dandelion.streakNum, out line))
		{
			line = new List<Dandelion>();
			m_lines.Add(dandelion.streakNum, line);
		}
		line.Add(dandelion);
	}

	public void ResetStreaks()
	{
		m_lines.Clear();
		m_broken.Clear();
	}

	public void DestroyStreak(Dandelion dandelion, bool missed)
	{
		// a dandelion outside any line (solo, group) breaks no streak; -1 would mean every line
		if (dandelion == null || dandelion.streakNum < 0)
		{
			return;
		}
		DestroyStreak(dandelion.streakNum, missed);
	}

	public void DestroyStreak(int streakNum, bool missed)
	{
		List<int> lines = new List<int>();
		// A negative number breaks every line currently held in m_lines.
		if (streakNum < 0)
		{
			lines.AddRange(m_lines.Keys);
		}
		else
		{
			lines.Add(streakNum);
		}

		foreach (int num in lines)
		{
			if (m_broken.Add(num))
			{
				Debugging.Info("Streak " + num + " broken, " + (missed ? "a dandelion was missed" : "a dandelion was lost"));
			}
			List<Dandelion> line;
			if (m_lines.TryGetValue(num, out line))
			{
				foreach (Dandelion dandelion in line)
				{
					dandelion.RemovedFromStreak();
				}
				m_lines.Remove(num);
			}
		}

		WitchController witch = WitchController.Instance;
		// The witch leaves its streak only when all lines broke or when the one it is in did.
		if (witch != null && witch.inStreak >= 0 && (streakNum < 0 || witch.inStreak == streakNum))
		{
			witch.inStreak = -1;
		}
	}

	// 1: perfect streak, 0: the line goes on, -1: no unbroken streak
	public int IsStreak(Dandelion dandelion)
	{
		if (dandelion == null || dandelion.streakNum < 0 || m_broken.Contains(dandelion.streakNum))
		{
			return -1;
		}
		List<Dandelion> line;
		if (!m_lines.TryGetValue(dandelion.streakNum, out line) || !line.Remove(dandelion))
		{
			return -1;
		}
		// Example: a line of three collected in turn gives 0, then 0, then 1 for the last one.
		if (line.Count == 0)
		{
			m_lines.Remove(dandelion.streakNum);
			return 1;
		}
		foreach (Dandelion rest in line)
		{
			if (rest != null)
			{
				rest.IsInStreak();
			}
		}
		return 0;
	}
}
