using System.Windows;

// The default styles of this assembly's controls are looked up in its generic theme (Themes/Generic.xaml).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
