/*
 * An enum of two character states, Idle (0) and DoingTask (1).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public enum ddCharState { Idle, DoingTask }
