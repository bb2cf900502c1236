using System.Windows;

// The theme keys of this assembly are looked up in its generic theme (Themes/Generic.xaml).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
