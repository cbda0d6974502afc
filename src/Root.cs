/*
 * Component holding Data.Root through the generic DataContainer base.
 */
using UnityEngine;
using Data;

public class Root : DataContainer<Data.Root>
{
}
