// The code-analysis attributes other than CanBeNull (NotifyPropertyChangedInvocator) come from the
// JetBrains.Annotations package.
global using JetBrains.Annotations;
