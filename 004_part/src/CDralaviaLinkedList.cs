/*
 * Gives the standard generic linked list a project-specific name and adds nothing.
 */
using System.Collections.Generic;

public class CDralaviaLinkedList<T> : LinkedList<T>
{
    public CDralaviaLinkedList() : base() { }
}
