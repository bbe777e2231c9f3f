/*
 * Serializable brief kinds, including paired start and complete entries for roofs three to six.
 */
using System;

[Serializable]
public enum BriefTypes
{
   Lift, 
   Neighbour,
   CompleteTutorial,
   Complete2Roof,
   Start3Roof,
   Complete3Roof,
   Start4Roof,
   Complete4Roof,
   Start5Roof,
   Complete5Roof,
   Start6Roof,
   Complete6Roof,
   Soil,
   Factory,
   Map,
   Custom
}
