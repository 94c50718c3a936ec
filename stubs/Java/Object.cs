// Stand-in for Java.Lang.Object, the base of Java-bound classes on Android.
namespace Java.Lang
{
    public class Object { }
}
