/*
 * Gives each scene its own bit so that several scenes combine into one mask; Testbed skips ahead
 * to bit 15.
 */
using System;

[Flags]
public enum cSceneNameBuildEnum : int {
	Transition = 1<<0,	
	Caution = 1<<1,	
	Title = 1<<2,	
	Loading = 1<<3,	
	Prologue = 1<<4,	
	Home = 1<<5,	
	Profile = 1<<6,	
	Talk = 1<<7,	
	Shop = 1<<8,	
	SystemMenu = 1<<9,	
	Adventure = 1<<10,	
	Debug = 1<<11,	
	Testbed = 1<<15,	
}
