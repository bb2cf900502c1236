using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using System;
using System.Collections.Generic;

namespace Evvovik.MediaDisplay.Model
{
  /// <summary>
  /// Describes operations to add or update <see cref="LayoutConstraint"/>s for a <see cref="ExpandedViewset"/>.
  /// </summary>
  internal sealed class LayoutConstraintsUpdateData
  {
    /// <summary>
    /// A readonly collection member representing the new <see cref="LayoutConstraint"/>s to add for update.
    /// </summary>
    private readonly IReadOnlyDictionary<Int32, KeyValuePair<Int32, LayoutConstraint>> _updateData;

    /// <summary>
    /// A readonly collection member representing the <see cref="LayoutConstraint"/>s to remove.
    /// </summary>
    private readonly IReadOnlyList<LayoutConstraint> _constraintsToRemove;

    /// <summary>
    /// A readonly collection member representing the <see cref="LayoutConstraint"/>s to add.
    /// </summary>
    private readonly IReadOnlyList<LayoutConstraint> _constraintsToAdd;

    /// <summary>
    /// Initializes a new instance of the <see cref="LayoutConstraintsUpdateData"/> class.
    /// </summary>
    /// <param name="updateData">A dictionary of <see cref="KeyValuePair{TKey,TValue}"/>s to set (map).</param>
    /// <param name="constraintsToRemove">A list of <see cref="LayoutConstraint"/>s to remove.</param>
    /// <param name="constraintsToAdd">A list of <see cref="LayoutConstraint"/>s to add.</param>
    public LayoutConstraintsUpdateData(IReadOnlyDictionary<Int32, KeyValuePair<Int32, LayoutConstraint>> updateData, IReadOnlyList<LayoutConstraint> constraintsToRemove, IReadOnlyList<LayoutConstraint> constraintsToAdd)
    {
      // The arguments are stored as given, with no null check and no copy. Callers must not pass
      // null and must not change these collections afterwards.
      _updateData = updateData;
      _constraintsToRemove = constraintsToRemove;
      _constraintsToAdd = constraintsToAdd;
    }

    /// <summary>
    /// Gets the new <see cref="LayoutConstraint"/>s to add for update.
    /// </summary>
    public IReadOnlyDictionary<Int32, KeyValuePair<Int32, LayoutConstraint>> UpdateData => _updateData;

    /// <summary>
    /// Gets the <see cref="LayoutConstraint"/>s to remove.
    /// </summary>
    public IReadOnlyList<LayoutConstraint> ConstraintsToRemove => _constraintsToRemove;

    /// <summary>
    /// Gets the <see cref="LayoutConstraint"/>s to add.
    /// </summary>
    public IReadOnlyList<LayoutConstraint> ConstraintsToAdd => _constraintsToAdd;
  }
}
