// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms namespace, which no package
// registry serves. Form1.cs only names it in a using and calls none of its members, so it is empty.
namespace Microsoft.WindowsCE.Forms
{
}
