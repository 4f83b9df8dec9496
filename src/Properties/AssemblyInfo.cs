using System.Windows;

// Default styles of the controls live in Themes/Generic.xaml of this assembly; there are no
// theme-specific dictionaries. The SDK generates the other assembly attributes.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
