namespace Evvovik.Api.Common.V2.Widgets
{
    /// <summary>
    /// Called first for the widget to be registered. 
    /// Used to order the tool buttons.
    /// </summary>
    public delegate WidgetOrderHint WidgetOrderDelegate(string widgetDescription);
}
