/// <summary>
/// Messenger handler types with zero, one or two arguments.
/// </summary>
public delegate void OnMessageDelegate<TMsg>();
public delegate void OnMessageDelegate<TMsg, A>(A a);
public delegate void OnMessageDelegate<TMsg, A, B>(A a, B b);
