namespace System.Runtime.CompilerServices { internal class IsExternalInit { } }
