/*
 * A flags enum: states combine bitwise, so available | accepted is 3.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Flags]
public enum QuestState { available = 1, accepted = 2, completed = 4 }
