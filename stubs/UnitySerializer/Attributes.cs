// Stand-in for UnitySerializer: the marker attributes.
using System;

public class NotRenamedAttribute : Attribute
{
}

public class NotConvertedAttribute : Attribute
{
}
