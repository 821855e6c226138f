// Marks a field to be drawn in the inspector as a button that calls the named method.
public class InspectorButtonAttribute : System.Attribute {
	public readonly string methodName;

	public InspectorButtonAttribute(string methodName){
		this.methodName = methodName;
	}
}
