/*
 * Delegate type for parameterless functions that create and return an IJsonWrapper.
 */
using LitJson;

	public delegate IJsonWrapper WrapperFactory ();
