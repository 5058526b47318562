using System;
using System.Collections.Generic;

/// <summary>
/// A chain of values: each node has at most one child.
/// </summary>
public class LinearTreeNode<T>
{
	public T value;
	public LinearTreeNode<T> child;

	public LinearTreeNode(T value)
	{
		this.value = value;
	}

	/// <summary>
	/// Appends the list's values below the last node, in order; skipFirst leaves out the first
	/// value, when it is already this node's.
	/// </summary>
	public void AddLinearChildrenByList(List<T> values, bool skipFirst)
	{
		LinearTreeNode<T> last = this;
		while (last.child != null)
		{
			last = last.child;
		}

		for (int i = skipFirst ? 1 : 0; i < values.Count; i++)
		{
			last.child = new LinearTreeNode<T>(values[i]);
			last = last.child;
		}
	}

	/// <summary>
	/// Calls the action on this node's value and on each below it, until it returns false.
	/// </summary>
	public void BroadcastToAllChildren(Func<T, bool> action)
	{
		for (LinearTreeNode<T> node = this; node != null; node = node.child)
		{
			if (!action(node.value))
			{
				return;
			}
		}
	}

	/// <summary>
	/// The first value down the chain that meets the condition, else the last one.
	/// </summary>
	public T GetNodeThatMatchesCondition(Func<T, bool> condition)
	{
		LinearTreeNode<T> node = this;
		while (true)
		{
			if (condition(node.value) || node.child == null)
			{
				return node.value;
			}
			node = node.child;
		}
	}
}
