using System.Collections.Generic;
namespace Tobii.Ivt.import
{
    /// <summary>
    /// Adds Peekability to an enumerator. 
	/// </summary>
    public interface IPeekableEnumerator<out T> : IEnumerator<T>
    {
        bool HasNext();      
        T PeekNext();
	
    }
}
