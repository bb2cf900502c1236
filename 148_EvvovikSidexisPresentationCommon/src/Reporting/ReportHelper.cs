namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
	using System;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Documents;
	using System.Windows.Threading;

	/// <summary>
	/// Report helper
	/// </summary>
	public abstract class ReportHelper
	{
		/// <summary>
		/// Flushes pending binding operations by letting the current dispatcher process its queue
		/// </summary>
		public static void FlushPendingBindingOperations()
		{
			// Dispatcher.Invoke throws while dispatcher processing is disabled, so flushing is
			// skipped in that state.
			if (CanFlushBindingOperations())
			{
				// Invoke at ApplicationIdle blocks until all queued work of higher priority has
				// run, including data binding updates. The empty action only marks that point.
				Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
				{
				}), DispatcherPriority.ApplicationIdle);
			}
		}

		/// <summary>
		/// Converts the <paramref name="data"/> to a <see cref="Block"/>.
		/// </summary>
		/// <param name="dataContext">The data context</param>
		/// <param name="data">The data to convert</param>
		/// <returns>
		/// A block if <paramref name="data"/> is of type <see cref="Block"/>, otherwise a <see cref="Paragraph"/>
		/// </returns>
		public static Block ConvertToBlock(object dataContext, object data)
		{
			Block block = data as Block;
			if (block != null)
			{
				return block;
			}

			BindingBase bindingBase = data as BindingBase;
			if (bindingBase != null)
			{
				Run run = new Run();

				// A binding given as data context is bound to DataContext so the run follows its
				// source. Any other value is assigned directly.
				if (dataContext is BindingBase bindingBaseDataContext)
				{
					run.SetBinding(FrameworkContentElement.DataContextProperty, bindingBaseDataContext);
				}
				else
				{
					run.DataContext = dataContext;
				}

				run.SetBinding(Run.TextProperty, bindingBase);
				return new Paragraph(run);
			}

			if (data is Inline)
			{
				return new Paragraph((Inline)data);
			}

			// Null becomes an empty paragraph. Any other value uses its ToString text.
			return new Paragraph(new Run() { Text = data == null ? string.Empty : data.ToString() });
		}

		private static bool CanFlushBindingOperations()
		{
			// This reads a private framework field by reflection. If the field is absent, flushing
			// is skipped rather than failing.
			var field = typeof(Dispatcher).GetField("_disableProcessingCount", BindingFlags.Instance | BindingFlags.NonPublic);
			if (field == null)
			{
				return false;
			}

			return (int)field.GetValue(Dispatcher.CurrentDispatcher) == 0;
		}
	}
}
