using System;

[Flags]
public enum ProductTag
{
    None = 0,
    Small = 1,
    Medium = 2,
    Fish = 4
}
