// The current instance of a data class (Data<MainData>.current).
public class Data<T> where T : new() {
	public static T current = new T();
}
