// Stand-in for the .NET MAUI Community Toolkit, which no package registry here serves: only the members this app calls.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
