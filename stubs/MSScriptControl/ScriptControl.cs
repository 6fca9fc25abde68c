namespace MSScriptControl { }
