/*
 * Declares an empty MonoBehaviour component class named xmlUtil.
 */
using UnityEngine;

using System.Xml.Serialization;

public class xmlUtil : MonoBehaviour {
}
