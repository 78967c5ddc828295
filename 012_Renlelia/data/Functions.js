// The functions and constants of the expressions (table cells, texts), loaded by
// Renlelia.Entities.FunctionsLoader at start: an object with an entry per name, each with its
// function (func) or value, its aliases (names separated by commas) and its description.
({
    max: { func: function () { return Math.max.apply(null, arguments); }, description: "The largest of the numbers" },
    min: { func: function () { return Math.min.apply(null, arguments); }, description: "The smallest of the numbers" },
    sum: {
        func: function () { var s = 0; for (var i = 0; i < arguments.length; i++) s += +arguments[i]; return s; },
        aliases: "total",
        description: "The sum of the numbers"
    },
    round: {
        func: function (x, digits) { var k = Math.pow(10, digits || 0); return Math.round(x * k) / k; },
        description: "The number rounded to the digits after the point"
    },
    PI: { value: Math.PI, description: "The ratio of a circle's length to its diameter" }
})
