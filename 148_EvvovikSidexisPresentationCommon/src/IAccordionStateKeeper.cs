/*
 * Contract for accordion configuration: create a new one, load a stored one, or save one.
 */
using System.Linq.Expressions;

namespace Evvovik.Sidexis.Presentation.Common;
public interface IAccordionStateKeeper
{
	AccordionConfiguration GetNewConfiguration();

	AccordionConfiguration LoadConfiguration();

	void SaveConfiguration(AccordionConfiguration configuration);
}
