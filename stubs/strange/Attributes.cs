// Stand-in for StrangeIoC's attributes ([Inject], [PostConstruct], [Construct], [ListensTo]).
// They live in the global namespace: the game writes them with no strange using.
using System;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class InjectAttribute : Attribute
{
    public InjectAttribute()
    {
    }

    public InjectAttribute(object name)
    {
        this.name = name;
    }

    public object name { get; set; }
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class PostConstructAttribute : Attribute
{
    public PostConstructAttribute()
    {
        priority = 1;
    }

    public PostConstructAttribute(int priority)
    {
        this.priority = priority;
    }

    public int priority { get; set; }
}

[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = true)]
public class ConstructAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class ListensToAttribute : Attribute
{
    public ListensToAttribute(Type signalType)
    {
        type = signalType;
    }

    public Type type { get; set; }
}
